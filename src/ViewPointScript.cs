/*
 * Hands control of one player position to the user and takes it back. Awake caches the child
 * camera, the accelerometer look control and the PlayerPositionScript on the parent, and Start
 * then calls DeactivatePlayerControl. ActivatePlayerControl turns the camera and look control on,
 * moves the archer's bow under this transform at unit scale, disables AlliedArcherBow and enables
 * BowControls with the archer's skills. DeactivatePlayerControl hides the camera and restores its
 * rotation and the bow's parent and scale. Every frame, Update copies the active archer's local
 * rotation onto this transform.
 */
using System;
using UnityEngine;

public class ViewPointScript : MonoBehaviour {
	public GameObject cameraObject { get; set; }

	private GameObject archerBowGO;
	private OverviewCameraScript overviewCameraScript;
	private BowControls bowControls;
	private AlliedArcherBow alliedArcherBow;
	private LookFromAcceleratorControl lookFromAcceleratorControl;
	private Transform originalArcherBowParent;
	private Vector3 originalArcherBowScale;
	private PlayerPositionScript playerPositionScript;
	private Quaternion originalCameraLocalRotation;

	public void ActivatePlayerControl() {
		cameraObject.SetActive(true);
		overviewCameraScript.SetActiveCamera(cameraObject.transform);
		cameraObject.camera.fieldOfView = OverviewCameraScript.GetDefaultFOV();
		lookFromAcceleratorControl = gameObject.GetComponent<LookFromAcceleratorControl>();
		lookFromAcceleratorControl.enabled = true;
		// Without an archer, the method logs an error and returns before BowControls is enabled,
		// leaving the camera and look control on.
		if (playerPositionScript.archer != null) {
			archerBowGO = playerPositionScript.archer.bowGO;
			// The parent and scale are stored so DeactivatePlayerControl can put the bow back.
			originalArcherBowParent = archerBowGO.transform.parent;
			originalArcherBowScale = archerBowGO.transform.localScale;
			archerBowGO.transform.parent = transform;
			archerBowGO.transform.localScale = Vector3.one;
			alliedArcherBow = archerBowGO.GetComponent<AlliedArcherBow>();
			alliedArcherBow.enabled = false;
			bowControls = archerBowGO.GetComponent<BowControls>();
			bowControls.SetSkills(playerPositionScript.archer.releaseSpeed, playerPositionScript.archer.choosingDuration, playerPositionScript.archer.accuracy);
		} else {
			Debug.LogError("no archer at this position!");
			return;
		}
		bowControls.enabled = true;
		bowControls.Activate();
	}

	void Awake() {
		overviewCameraScript = Singletons.overviewCameraScript;
		lookFromAcceleratorControl = gameObject.GetComponent<LookFromAcceleratorControl>();
		cameraObject = transform.Find("Camera").gameObject;
		// In the web player the camera is pitched 15 degrees about X, and this becomes the
		// rotation restored on deactivation.
		if (Application.isWebPlayer) {
			cameraObject.transform.localRotation = Quaternion.Euler(15f, 0f, 0f);
		}
		originalCameraLocalRotation = cameraObject.transform.localRotation;
		playerPositionScript = transform.parent.GetComponent<PlayerPositionScript>();
		lookFromAcceleratorControl.enabled = false;
	}

	public void CenterView(Action onComplete) {
		lookFromAcceleratorControl.CenterView(onComplete);
	}

	public void DeactivatePlayerControl() {
		cameraObject.SetActive(false);
		cameraObject.transform.localRotation = originalCameraLocalRotation;
		// bowControls is only set by an activation that found an archer.
		if (bowControls != null) {
			bowControls.Deactivate();
			bowControls.enabled = false;
			lookFromAcceleratorControl.enabled = false;
		}
		// archerBowGO stays null until such an activation, so the bow is only restored after it
		// has been moved.
		if (playerPositionScript.archer != null && archerBowGO != null) {
			archerBowGO.transform.parent = originalArcherBowParent;
			archerBowGO.transform.localScale = originalArcherBowScale;
		}
	}

	public void RestoreView(Action onComplete) {
		lookFromAcceleratorControl.RestoreView(onComplete);
	}

	void Start() {
		DeactivatePlayerControl();
	}


	void Update() {
		if (playerPositionScript.archer != null) {
			// The rotation is copied only while the archer's object is active.
			if (playerPositionScript.archer.gameObject.activeSelf) {
				transform.localRotation = playerPositionScript.archer.transform.localRotation;
			}
		}
	}
}
