using UnityEngine;
using System.Collections;

/// <summary>
/// This script fades out, loads a level, and then fades in.

/// </summary>
public class StartupScript : MonoBehaviour
{
	/// <summary>
	/// FadeFromBlack lasts until the loading screen has faded in. LoadingLevel waits for the level
	/// load. FadingOut stops Update from starting the fade-out a second time.
	/// </summary>
	private enum State
	{
		FadeFromBlack,
		LoadingLevel,
		FadingOut
	}
	
	/// <summary>
	/// How long the fading in lasts.
	/// </summary>
	private const float kFadeInTime = 0.01f;
	
	/// <summary>
	/// How long the fading out lasts.
	/// </summary>
	private	const float kFadeOutTime = 1.5f;

	/// <summary>
	/// How long the fading back in the audio lasts.
	/// </summary>
	private const float kAudioFadeTime = 4f;
	
	AsyncOperation	async;
	GameObject backPlane;
	GameObject frontPlaneA;
	GameObject frontPlaneB;
	GameObject startupCamera;
	OverviewCameraScript overviewCameraScript;
	
	State state;
	
	/// <summary>
	/// Changes to state.
	/// </summary>
	/// <param name='newState'>
	/// New state.
	/// </param>
	void ChangeToState(State newState)
	{
		state = newState;
	}
	
	/// <summary>
	/// Loads a level
	/// </summary>
	/// <returns>
	/// The level.
	/// </returns>
	/// <param name='levelName'>
	/// Level name.
	/// </param>
	IEnumerator LoadLevel(string levelName)
	{
		// Start an asynchronous operation to load the target level,
		// (which must be defined in the Build Settings dialog)
		async = Application.LoadLevelAsync(levelName);
		
		// The calling coroutine will not continue until the
		// coroutine we are in now has finished executing (when isDone is true).
		yield return async;
	}

	/// <summary>
	/// Called when the loading screen has been faded in. Switches to waiting for the level to finish loading.
	/// </summary>
	void OnFadedIn()
	{
		ChangeToState(State.LoadingLevel);
	}

	/// <summary>
	/// Called when the loading screen has been faded out. Continues with the new level and destroys this object.
	/// </summary>
	void OnFadedOut()
	{
		Destroy(backPlane);
		backPlane = null;
		Destroy(frontPlaneA);
		frontPlaneA = null;
		Destroy(frontPlaneB);
		frontPlaneB = null;
		Destroy(startupCamera);
		startupCamera = null;

		GameObject camera = Singletons.overviewCameraScript.GetComponentInChildren<Camera>().gameObject;
		camera.GetComponent<AudioListener>().enabled = true;

		Singletons.gameManager.ChooseGameMode();
		// Runs last, after the game mode has been chosen. This object was kept across the level
		// load, so it must be removed here.
		Destroy(gameObject);
	}

	void Start()
	{
		backPlane = GameObject.Find("Backplane").gameObject;
		// Stretches the plane to the screen's aspect ratio. For example, 1920x1080 gives an x
		// scale of about 1.78.
		backPlane.transform.localScale = new Vector3((float) Screen.width / Screen.height, 1, 1);
		frontPlaneA = GameObject.Find("Frontplane A").gameObject;
		frontPlaneB = GameObject.Find("Frontplane B").gameObject;
		startupCamera =	GameObject.Find("Startupcamera");
		
		// Keeps this object and the startup camera alive when the level load replaces the scene,
		// so the fade-out can still run afterwards.
		DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(startupCamera);
		// The coroutine runs up to its first yield inside StartCoroutine, so async is already
		// assigned before the first Update reads it.
		StartCoroutine(LoadLevel("TargetRange"));
		
		Go.to( backPlane, kFadeInTime, new GoTweenConfig().materialColor(Color.white).setEaseType(GoEaseType.SineInOut));
		// Only this tween carries a callback. All three planes share the same duration, so one
		// completion stands for all of them.
		Go.to( frontPlaneA, kFadeInTime, new GoTweenConfig().materialColor(Color.white).setEaseType(GoEaseType.SineInOut).onComplete(t => { OnFadedIn(); }));
		Go.to( frontPlaneB, kFadeInTime, new GoTweenConfig().materialColor(Color.white).setEaseType(GoEaseType.SineInOut));

		ChangeToState(State.FadeFromBlack);
	}

	void Update()
	{
		// The state check means a load that finishes during the fade-in waits for it to end, and
		// the fade-out starts only once.
		if (async.isDone && state == State.LoadingLevel)
		{
			ChangeToState(State.FadingOut);
			GameObject camera = Singletons.overviewCameraScript.GetComponentInChildren<Camera>().gameObject;
			// This listener is switched back on in OnFadedOut, after the startup camera has been
			// destroyed.
			camera.GetComponent<AudioListener>().enabled = false;

			Go.to( backPlane, kFadeOutTime, new GoTweenConfig().materialColor(new Color(1,1,1, 0)).setEaseType(GoEaseType.SineInOut));
			Go.to( frontPlaneA, kFadeOutTime, new GoTweenConfig().materialColor(new Color(1,1,1,0)).setEaseType(GoEaseType.SineInOut).onComplete(t => { OnFadedOut(); }));
			Go.to( frontPlaneB, kFadeOutTime, new GoTweenConfig().materialColor(new Color(1,1,1,0)).setEaseType(GoEaseType.SineInOut));
			Go.to ( audio, kFadeOutTime, new GoTweenConfig().floatProp("volume", 0));
		}
	}
}
