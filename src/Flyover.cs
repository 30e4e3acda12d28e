/*
 * Plays the CameraSpline children of this object one after another, in name order, and finishes by
 * calling back with the last camera pose. Two cameras take turns: the active one rides the current
 * spline, and the other is parked on the next spline. At each switch the view cross-fades from one
 * camera to the other. Play must run after Awake has collected the splines. The sequence ends when
 * the last spline finishes or when a tap cancels it. Either way both cameras are switched off and
 * this object destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adapter over the SplineController on the same object, used by Flyover to start and stop one
/// spline.
/// </summary>
public class CameraSpline : MonoBehaviour
{
	private bool hasRepositioned;
	private SplineController splineController;

	void Awake(){
		splineController = GetComponent<SplineController>();
	}
	
	public void Cancel(){
		splineController.Cancel();
	}
	
	public void Play(OnEndCallback onSplineFinished){
		// Before the first play, the spline root is moved onto its first point without moving its
		// children, and then this object is moved onto the root. The flag keeps a replay from
		// shifting everything a second time.
		if(!hasRepositioned) {
			MiscUtilities.MoveWithoutMovingChildren(splineController.SplineRoot, splineController.GetTransforms()[0]);
			MiscUtilities.MoveWithoutMovingChildren(gameObject, splineController.SplineRoot.transform);
			hasRepositioned = true;
		}
		
		splineController.FollowSpline(onSplineFinished);
	}
}

public class Flyover : MonoBehaviour
{
	public delegate void OnSwitchSplinesCallback(string newSplineName);

	private const float kFadeTime = 1f;
	private bool cancelable;
	private GameObject cameraGO1;
	private GameObject cameraGO2;
	private GameObject activeCamera;
	private List<CameraSpline> splines;
	private int splineIndex;
	private OnEndCallback onFlyoverFinished;
	private OnSwitchSplinesCallback onSwitchSplines;

	void Awake()
	{
		splines = new List<CameraSpline>();
		foreach (Transform child in transform)
		{
			CameraSpline spline = child.GetComponent<CameraSpline>();
			if (null != spline)
				splines.Add(spline);
		}

		// The sort by name sets the play order, so children whose names begin "1", "2", "3" play
		// in that order.
		splines.Sort(
			delegate(CameraSpline spline1, CameraSpline spline2){ 
				return spline1.name.CompareTo(spline2.name); 
			});

		// Children named exactly "Camera 1" and "Camera 2" must exist, or the Find result has no
		// gameObject to read.
		cameraGO1 = transform.Find("Camera 1").gameObject;
		cameraGO2 = transform.Find("Camera 2").gameObject;

		cameraGO1.SetActive(false);
		cameraGO2.SetActive(false);
		float default_fov = OverviewCameraScript.GetDefaultFOV();
		cameraGO2.camera.fieldOfView = default_fov;
		cameraGO1.camera.fieldOfView = default_fov;
	}

	/// <summary>
	/// Announces the new spline and starts it, then picks the camera. On the first call camera 1 is
	/// used and camera 2 is parked on the next spline. On later calls the cameras swap and a fade
	/// runs.
	/// </summary>
	private void ActivateSpline()
	{
		if (onSwitchSplines != null) {
			onSwitchSplines(splines[splineIndex].name);
		}

		splines[splineIndex].Play(OnSplineFinished);

		if (null != activeCamera)
		{
			activeCamera.GetComponent<AudioListener>().enabled = false;
			activeCamera = GetInactiveCamera();
			// After the swap the inactive camera is the one that was showing, so the fade runs
			// from the old view to the new one.
			StartCoroutine(Fade(GetInactiveCamera(), activeCamera));
		}
		else
		{
			// first time
			activeCamera = cameraGO1;
			PrepareNextCamera();
		}

		// Parenting the camera at zero local offset and rotation makes it move exactly with the
		// spline's transform.
		activeCamera.SetActive(true);
		activeCamera.GetComponent<AudioListener>().enabled = true;
		activeCamera.transform.parent = splines[splineIndex].transform;
		activeCamera.transform.localPosition = Vector3.zero;
		activeCamera.transform.localRotation = Quaternion.identity;
	}

	private void Cancel()
	{
		splines[splineIndex].Cancel();

		// On cancel, the main camera's current pose is passed on as the final pose.
		Vector3 lastPosition = Camera.main.transform.position;
		Quaternion lastRotation = Camera.main.transform.rotation;
		
		Finish(lastPosition, lastRotation);
	}

	IEnumerator Fade(GameObject fromCamera, GameObject toCamera)
	{
		yield return StartCoroutine(ScreenWipe.use.CrossFadePro(fromCamera.camera, toCamera.camera, kFadeTime));

		// Parking the old camera only after the fade keeps it rendering until the cross-fade is
		// done.
		PrepareNextCamera();
	}

	private GameObject GetInactiveCamera()
	{
		return activeCamera == cameraGO1 ? cameraGO2 : cameraGO1;
	}

	private void Finish(Vector3 lastPosition, Quaternion lastRotation)
	{
		activeCamera.SetActive(false);
		GetInactiveCamera().SetActive(false);

		if (onFlyoverFinished != null) {
			onFlyoverFinished(lastPosition, lastRotation);
		}

		Destroy(gameObject);
	}
	
	private void OnSplineFinished(Vector3 lastPosition, Quaternion lastRotation)
	{
		// With three splines, index 2 finishing makes the index 3, which equals Count, so Finish
		// runs instead of another spline.
		++splineIndex;
		
		if (splineIndex < splines.Count)
		{
			ActivateSpline();
		}
		else
		{
			Finish(lastPosition, lastRotation);
		}
	}

	private void PrepareNextCamera()
	{
		// On the last spline no next spline exists, so the inactive camera stays where it is.
		if (splineIndex < splines.Count - 1)
		{
			GameObject inactiveCameraGO = GetInactiveCamera();
			inactiveCameraGO.transform.parent = splines[splineIndex + 1].transform;
			inactiveCameraGO.transform.localPosition = Vector3.zero;
			inactiveCameraGO.transform.localRotation = Quaternion.identity;
			inactiveCameraGO.SetActive(false);
		}
	}

	/// <summary>
	/// Resets to the first spline every time. cancelable defaults to false, so taps are ignored
	/// unless asked for.
	/// </summary>
	public void Play(OnSwitchSplinesCallback _onSwitchSplines, OnEndCallback _onFlyoverFinished, bool cancelable = false)
	{
		onFlyoverFinished = _onFlyoverFinished;
		onSwitchSplines = _onSwitchSplines;
		this.cancelable = cancelable;
		splineIndex = 0;
		ActivateSpline();
	}

	void Update()
	{
		// Any mouse press (with editor controls) or any new touch cancels. The break stops a
		// second Cancel in the same frame, since the object is already being destroyed.
		if (cancelable)
		{
			if (Singletons.guiManager.useEditorControls)
			{
				if (Input.GetMouseButtonDown(0))
				{
					Cancel();
				}
			}
			else
			{
				for (int i = 0; i < Input.touchCount; ++i)
				{
					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{
						Cancel();
						break;
					}
				}
			}
		}
	}
}
