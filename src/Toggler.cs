/*
 * Builds one ToggleButton from the "ToggleButton" resource prefab for each listed object. The
 * buttons are laid out in two columns and parented under this object.
 */
using UnityEngine;

public class Toggler : MonoBehaviour {

	public GameObject[] objectsToToggle;

	void Start() {
		GameObject prefab = Resources.Load("ToggleButton") as GameObject;
		float y = 0.1f;
		int i = 0;
		foreach (var go in objectsToToggle) {
			float x = (i % 2) == 0 ? 0.05f : 0.6f;
			var button = Instantiate(prefab, new Vector3(x, y, 0f), Quaternion.identity) as GameObject;
			i++;
			// The y position rises by 0.08 after every second button, so buttons 0 and 1 sit at
			// 0.1 and buttons 2 and 3 sit at 0.18.
			if ((i % 2) == 0) y += 0.08f;
			ToggleButton toggle = button.GetComponent<ToggleButton>();
			toggle.objectToToggle = go;
			toggle.transform.parent = this.transform;
		}
	}
}
