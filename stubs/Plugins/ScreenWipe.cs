// Small replacement of the outside screen-transition library (ScreenWipe), written from the scripts' calls.
using System.Collections;
using UnityEngine;

/// <summary>
/// Camera-to-camera transitions. The scene's instance sets <see cref="use"/> in Awake. The fade itself
/// is rendering and is not done here: the view is handed over when the time is up.
/// </summary>
public class ScreenWipe : MonoBehaviour
{
	public static ScreenWipe use;

	private void Awake()
	{
		use = this;
	}

	/// <summary>
	/// Run as a coroutine: the view stays on <paramref name="from"/> for the given seconds, then
	/// <paramref name="from"/> is disabled and <paramref name="to"/> enabled.
	/// </summary>
	public IEnumerator CrossFadePro(Camera from, Camera to, float seconds)
	{
		if (to != null)
			to.enabled = false;
		for (float elapsed = 0f; elapsed < seconds; elapsed += Time.deltaTime)
			yield return null;
		if (from != null)
			from.enabled = false;
		if (to != null)
			to.enabled = true;
	}
}
