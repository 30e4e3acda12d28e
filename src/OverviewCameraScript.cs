/*
 * Drives the overview camera rig from an intro flyover, through a zoom into the player's archer
 * position, to player controls. Awake finds the child camera and the self archer position, spawns
 * an inactive team archer there and moves the player to it. PlayFlyover plays a copy of a Flyover
 * with the camera off and the state set to Intro. When the flyover ends, the rig takes its last
 * pose and zooms into the archer. OnZoomedIn then shows the GUI, disables the overview camera,
 * activates player controls and tells the game manager. stateTime restarts on every state change
 * and grows in LateUpdate.
 */
using UnityEngine;

public class OverviewCameraScript : MonoBehaviour {
	const float kMaxZoom = 200f;
		
	enum State {
		Intro,
		Idle,
		ShowingOverviewMap,
		GrabbedCatapults,
		ZoomingIn
	};
	
	Transform ownTransform;
	Transform cameraTransform;
	
	State state;
	Transform activeCameraTransform;
		
	/// <summary>
	/// Seconds spent in the current state; reset by ChangeToState and advanced in LateUpdate.
	/// </summary>
	float stateTime;
	float lastDiffSum;
	
	GUIManager guiManager;
	Camera overviewCamera;
	
	public PlayerPositionScript playerPositionScript { get; private set; }
	bool isWaitingForPlayerPositionScriptZoomIn;
	
	#region AppDelegate methods
	
	private void Awake() {
		Application.targetFrameRate = 60;
		
		ownTransform = transform;
		overviewCamera = ownTransform.Find("OverviewCamera").GetComponent<Camera>();
		overviewCamera.fieldOfView = GetDefaultFOV();
		activeCameraTransform = cameraTransform = overviewCamera.transform;
				
		guiManager = Singletons.guiManager;
				
		playerPositionScript = GameObject.Find("ArcherPosition_Self").GetComponent<PlayerPositionScript>();
		
		// add an inactive archer of the player's team at the player position
		Transform playerPosTransform = playerPositionScript.transform;
		// The archer is placed 1.4 units below the position marker and parented to it, so it moves
		// with the marker.
		GameObject archerGO = Instantiate(Resources.Load("Prefabs/Archers/Self"), playerPosTransform.position - Vector3.up * 1.4f, playerPosTransform.rotation) as GameObject;
		ComputerArcher archer = archerGO.GetComponent<ComputerArcher>();
		archer.isPlayerTeam = true;
		archer.transform.parent = playerPosTransform;
		playerPositionScript.archer = archer;
		Singletons.player.transform.position = playerPositionScript.transform.position;
		// Kept inactive until something else enables it; the player object is already moved to the
		// marker.
		archer.gameObject.SetActive(false);
	}
	
	#endregion
	
	void ChangeToState(State _state) {
		// Re-entering the current state is ignored, so stateTime is not reset by repeated calls.
		if (state == _state) { return; }
		
		stateTime = 0.0f;
		state = _state;
	}
	
	// switching out the camera transform for real perspective purposes
	public Transform GetActiveCameraTransform() {
		// Returns the transform set by SetActiveCamera, or the overview camera's own transform
		// when none was given.
		return activeCameraTransform;
	}
	
	#region Simple accessors
	
	public Vector3 GetCameraPosition() {
		// During the intro the camera is disabled for the flyover, so zero is returned instead of
		// its stale position.
		if (state == State.Intro) { return Vector3.zero; }
		return cameraTransform.position;
	}
	
	public static float GetDefaultFOV() {
		// The web player uses a narrower 45-degree field of view; every other platform uses 60.
		return (Application.isWebPlayer) ? 45 : 60;
	}
	
	public bool IsPlayerPositionInteractionAllowed() {
		return state == State.Idle;
	}
	
	void LateUpdate() {
		stateTime += Time.deltaTime;
	}
	
	/// <summary>
	/// The rig takes the flyover's final pose and the camera is turned back on before zooming, so
	/// the view continues from where the flyover stopped.
	/// </summary>
	public void OnFlyoverFinished(Vector3 lastPosition, Quaternion lastRotation) {
		cameraTransform.gameObject.SetActive(true);

		ownTransform.position = lastPosition;
		ownTransform.rotation = lastRotation;

		ZoomIntoArcher(playerPositionScript);
	}
	
	void OnSwitchSplinesCallback(string newSplineName) {
	}
	
	public void OnZoomedIn() {
		GameManager gameManager = Singletons.gameManager;
		
		// GrabbedCatapults is not Idle, so IsPlayerPositionInteractionAllowed returns false from
		// here on.
		ChangeToState(State.GrabbedCatapults);
		
		// show the GUI elements
		guiManager.ShowGUI();
		isWaitingForPlayerPositionScriptZoomIn = false;
		
		if (!isWaitingForPlayerPositionScriptZoomIn) {
			overviewCamera.gameObject.SetActive(false);
			
			playerPositionScript.ActivatePlayerControls();
		}
		
		gameManager.OnZoomedIn();
	}
	
	/// <summary>
	/// Stores the target position and marks that its zoom is in progress; OnZoomedIn later clears
	/// that mark.
	/// </summary>
	public void OnZoomIn(PlayerPositionScript playerPositionScript) {
		this.playerPositionScript = playerPositionScript;
		
		ChangeToState(State.ZoomingIn);
		isWaitingForPlayerPositionScriptZoomIn = true;
	}
	
	public void OnZoomedOut() {
		overviewCamera.gameObject.SetActive(true);
		
		ChangeToState(State.Intro);
	}
	
	public void OnZoomedToShoulderPerspective(PlayerPositionScript playerPositionScript) {
		this.playerPositionScript = playerPositionScript;
	}
	
	public void PlayFlyover(Flyover flyover, bool cancelable = false) {
		// A copy is played, so the Flyover passed in stays unchanged and can be played again.
		GameObject flyoverDup = Instantiate(flyover.gameObject) as GameObject;
		flyoverDup.SetActive(true);
		Flyover flyoverScript = flyoverDup.GetComponent<Flyover>();

		flyoverScript.Play(OnSwitchSplinesCallback, OnFlyoverFinished, cancelable);
		
		ChangeToState(State.Intro);

		cameraTransform.gameObject.SetActive(false);
	}
	
	public void SetActiveCamera(Transform _activeCameraTransform) {
		// Passing null restores the overview camera as the active perspective.
		if (_activeCameraTransform != null) {
			activeCameraTransform = _activeCameraTransform;
		}
		else {
			activeCameraTransform = cameraTransform;
		}
	}
	
	public void Start() {
		// Centers the camera on the rig before the position script teleports.
		cameraTransform.localPosition = Vector3.zero;
		cameraTransform.localRotation = Quaternion.identity;
		
		playerPositionScript.TeleportTo();
	}
	#endregion
		
	public void ZoomIntoArcher(PlayerPositionScript newPlayerPositionScript) {
		playerPositionScript = newPlayerPositionScript;
		playerPositionScript.ZoomIn();
	}
	
	public void ZoomIntoCurrentArcher() {
		ZoomIntoArcher(playerPositionScript);
	}
}
