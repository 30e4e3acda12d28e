/*
 * Turns this object every frame to face whichever overview camera is active.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
	private OverviewCameraScript overviewCameraScript;
	private Transform ownTransform;
	
	void Awake()
	{
		ownTransform = transform;
		overviewCameraScript = Singletons.overviewCameraScript;
	}
	
	void Update()
	{
		Transform cameraTransform = overviewCameraScript.GetActiveCameraTransform();
		Vector3 cameraForward = cameraTransform.forward;
		
		// Looking at a point opposite the camera's forward makes the object's forward point back
		// at the camera, and it shares the camera's up vector.
		ownTransform.LookAt(ownTransform.position - cameraForward, cameraTransform.up);
	}
}
