/*
 * Shows or hides one object when this GUIText is tapped or clicked, and labels the text with a
 * plus or minus sign and the object's name. Start sets the first label, and each hit flips the
 * state and updates the label.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour {

	public GameObject objectToToggle;
	GUIManager guiManager;
	private bool isToggleEnabled = true;

	void Awake() {
		guiManager = Singletons.guiManager;
	}

	void OnTouchBegan(int _fingerId, Vector2 position) {
		if (guiText.HitTest(position)) {
			isToggleEnabled = !isToggleEnabled;
			objectToToggle.SetActive(isToggleEnabled);
			UpdateText();
			// Fog is on exactly when an object named FogRings is hidden.
			if (objectToToggle.name == "FogRings") {
				RenderSettings.fog = !isToggleEnabled;
			}
		}
	}

	void Start() {
		UpdateText();
	}

	void Update() {
		// In editor mode, a left mouse click stands in for a touch with finger id 0.
		if (guiManager.useEditorControls) {
			if (Input.GetMouseButtonDown(0)) {
				OnTouchBegan(0, Input.mousePosition);
			}
		} else {
			var n = Input.touchCount;
			for (var i = 0; i < n; i++) {
				var touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began) {
					OnTouchBegan(touch.fingerId, touch.position);
				}
			}
		}
	}

	void UpdateText() {
		guiText.text = (isToggleEnabled ?"+\t" : "-\t") + objectToToggle.name;
	}
}
