/*
 * Counts time down each frame and deactivates, rather than destroys, the object once it reaches
 * zero.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
	public float time = 0.5f;

	void Update()
	{
		time -= Time.deltaTime;
		if (time <= 0f)
			gameObject.SetActive(false);
	}
}
