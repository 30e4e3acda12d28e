/*
 * Drives the main menu: a board of range and player-count controls, a start board hanging from two
 * horns, and a small side menu with two buttons. Awake caches transforms, rest poses, rigidbodies
 * and sounds before anything moves. A touch on the start board or a side button records a
 * MainCommand and calls Hide, and Finish later puts the horns back and carries out that command.
 * SlideIn tweens smallMenuPosition to shownOffset and frees the horns to swing under physics after
 * kReleaseLeverTime, while Update plays swing sounds from the left horn's motion.
 */
using UnityEngine;
using System;

public class MainMenu : Menu {

	/// <summary>
	/// Default delay passed on to the base SlideOut.
	/// </summary>
	private const float kMenuSlideOutDelay = 0.25f;
	/// <summary>
	/// Length of the tween that pushes a side button in.
	/// </summary>
	private const float kButtonAnimDuration = 0.05f;
	
	public float kPushStartForce = 20f;
	public float kReleaseLeverTime = 0.5f;
	public float kMinimumSwingSpeed = 0.05f;
	public float kSmallMenuSlideInDelay = 0.2f;
	public float kSmallMenuSlideOutDelay = 0.1f;
	
	/// <summary>
	/// Handlers receive the player count and range the board holds at the moment the start board is
	/// touched.
	/// </summary>
	public delegate void OnGameAboutToStartHandler(int numberOfPlayers,TargetRangeGame.Range range);
	
	public event OnGameAboutToStartHandler OnGameAboutToStart;
	
	/// <summary>
	/// Set by the touch handler and read by Finish. Its default is Start until a touch records
	/// another.
	/// </summary>
	enum MainCommand {
		Start,
		Info,
		Bravatro,
		iOS,
		Android
	}
	
	private MainMenuBoard mainMenuBoard;
	private Transform leftHornTransform;
	private Transform rightHornTransform;
	private Transform startBoardTransform;
	private Transform smallMenuTransform;
	private Transform cgButtonTransform;
	private Transform infoButtonTransform;
	private Vector3 leftHornOrigPos;
	private Vector3 rightHornOrigPos;
	private Vector3 startBoardOrigPos;
	private Vector3 smallHiddenPosition;
	private Vector3 origCgButtonPos;
	private Vector3 origInfoButtonPos;
	
	private Quaternion leftHornOrigRot;
	private Quaternion rightHornOrigRot;
	private Quaternion startBoardOrigRot;
	
	private Rigidbody leftHornRigidbody;
	private Rigidbody rightHornRigidbody;
	private Rigidbody startBoardRigidbody;
	
	private float _smallMenuPosition;
	private bool hasPlayedSmallHitTopSound;
	private SoundSource swingFrontSound;
	private SoundSource swingBackSound;
	private SoundSource startBoardPushSound;
	private SoundSource buttonPressSound;
	
	private float lastAngularSpeed;
	/// <summary>
	/// Highest smallMenuPosition reached since the last SlideIn. It is reset there to negative
	/// infinity so the first set always raises it.
	/// </summary>
	private float maxSmallSliderOffset;
	private MainCommand mainCommand;
	
	/// <summary>
	/// Offset of the small menu above smallHiddenPosition along the parent's local y. A value of 0
	/// is hidden and shownOffset (3.9) is shown. Go tweens drive it by name, so the property name
	/// must stay as it is.
	/// </summary>
	public float smallMenuPosition {
	
		get {
			return _smallMenuPosition;
		}
		set {
			_smallMenuPosition = value;	     	
			
			if(_smallMenuPosition < maxSmallSliderOffset && !hasPlayedSmallHitTopSound) {
				hasPlayedSmallHitTopSound = true;
			} else {
				maxSmallSliderOffset = Mathf.Max(maxSmallSliderOffset,_smallMenuPosition);
			}
			
			smallMenuTransform.localPosition = smallHiddenPosition + smallMenuPosition*Vector3.up;
		}
	}
	
	
	/// <summary>
	/// The web player layout is applied before smallHiddenPosition is captured, so the hidden pose
	/// and every tween offset are measured from that layout. Original poses are stored so Finish
	/// can undo what ReleaseLever and the physics change.
	/// </summary>
	void Awake() {
		MenuAwake();
		
		// Target value that SlideIn tweens smallMenuPosition to.
		shownOffset = 3.9f;
		
		gameObject.name = "Main Menu";
		
		mainMenuBoard = menuSliderTransform.Find("MainBoard").GetComponent<MainMenuBoard>();
		mainMenuBoard.Initialize(this);
		
		leftHornTransform = menuSliderTransform.Find("LeftHorn");
		rightHornTransform = menuSliderTransform.Find("RightHorn");
		
		startBoardTransform = leftHornTransform.Find("StartBoard");
		
		smallMenuTransform = transform.Find("SmallMenuBoard");
		
		if(Application.isWebPlayer) {
			smallMenuTransform.localScale = 0.2469801f*Vector3.one;
			smallMenuTransform.localPosition = new Vector3(1.885567f,-6.06347f,4.091033f);
			smallMenuTransform.localRotation = Quaternion.Euler(353.799f,206.2394f,0f);
		}
		
		cgButtonTransform = smallMenuTransform.Find("CgButton");
		infoButtonTransform = smallMenuTransform.Find("InfoButton");
		
		origCgButtonPos = cgButtonTransform.localPosition;
		origInfoButtonPos = infoButtonTransform.localPosition;
		
		smallHiddenPosition = smallMenuTransform.localPosition;
	
		leftHornRigidbody = leftHornTransform.rigidbody;
		rightHornRigidbody = rightHornTransform.rigidbody;
		startBoardRigidbody = startBoardTransform.rigidbody;
		
		leftHornOrigPos = leftHornTransform.localPosition;
		rightHornOrigPos = rightHornTransform.localPosition;
		startBoardOrigPos = startBoardTransform.localPosition;
		
		leftHornOrigRot = leftHornTransform.localRotation;
		rightHornOrigRot = rightHornTransform.localRotation;
		startBoardOrigRot = startBoardTransform.localRotation;

		// The horns and board start kinematic so they ride with the menu slider until ReleaseLever
		// frees them.
		leftHornRigidbody.isKinematic = true;
		rightHornRigidbody.isKinematic = true;
		startBoardRigidbody.isKinematic = true;
		
		Transform menuSounds = menuSliderTransform.Find("MenuSounds");
		
		swingFrontSound = menuSounds.Find("SwingFront").GetComponent<SoundSource>();
		swingBackSound = menuSounds.Find("SwingBack").GetComponent<SoundSource>();
		startBoardPushSound = menuSounds.Find("StartBoardPush").GetComponent<SoundSource>();
		buttonPressSound = menuSounds.Find("ButtonPress").GetComponent<SoundSource>();
		
		// English text objects stay active for every system language except German.
		if(Application.systemLanguage == SystemLanguage.German) {
			SetTextActive("German",true);
			SetTextActive("English",false);
		}
	}
	
	/// <summary>
	/// Toggles the child named "Text" plus the language, under both the main board and the start
	/// board.
	/// </summary>
	private void SetTextActive(string language,bool isActive) {
		MiscUtilities.FindInChildren(mainMenuBoard.gameObject,"Text" + language).SetActive(isActive);
		MiscUtilities.FindInChildren(startBoardTransform.gameObject,"Text" + language).SetActive(isActive);
	}
	
	protected override void CheckEscapeKey() {
		// GetKey is true on every frame the key is held, so the quit prompt is requested on each
		// of those frames.
		if(Application.isEditor || Application.platform == RuntimePlatform.Android) {
			if(Input.GetKey(KeyCode.Escape)) {
				OnOptionChosen(Command.ShowQuitYesNo);
			}
		}
	}
	
	
	/// <summary>
	/// Undoes ReleaseLever. The parts go back to kinematic, back under their original parents and
	/// back to their stored poses, and pressed buttons are restored. lastAngularSpeed is zeroed so
	/// Update treats the next swing as new.
	/// </summary>
	protected override void Finish() {
		base.Finish();
		
		leftHornRigidbody.isKinematic = true;
		rightHornRigidbody.isKinematic = true;
		startBoardRigidbody.isKinematic = true;
		
		leftHornTransform.parent = menuSliderTransform;
		rightHornTransform.parent = menuSliderTransform;
		startBoardTransform.parent = leftHornTransform;
		
		leftHornTransform.localPosition = leftHornOrigPos;
		rightHornTransform.localPosition = rightHornOrigPos;
		startBoardTransform.localPosition = startBoardOrigPos;
		
		leftHornTransform.localRotation = leftHornOrigRot;
		rightHornTransform.localRotation = rightHornOrigRot;
		startBoardTransform.localRotation = startBoardOrigRot;
		
		swingFrontSound.Stop();
		swingBackSound.Stop();
		
		lastAngularSpeed = 0f;
		
		cgButtonTransform.localPosition = origCgButtonPos;
		infoButtonTransform.localPosition = origInfoButtonPos;
		
		// The recorded command is skipped when the quit prompt was chosen.
		if(chosenCommand != Command.ShowQuitYesNo) {
			switch(mainCommand) {
				case MainCommand.Start:
		                       var targetRangeGame = Singletons.gameManager as TargetRangeGame;
                                       var range = mainMenuBoard.GetRange();
		                       targetRangeGame.StartGame(mainMenuBoard.GetNumberOfPlayers(),range);
                            	       // The range is saved as an int so MainMenuBoard.Initialize
                            	       // can select it again next time.
                            	       ConfigurationManager.Instance.targetRangeRange = (int)range;
					break;
				case MainCommand.Info:
		
					var showInfoMenuPrefab = Resources.Load("Menus/ShowHowToShootMenu") as GameObject;
					
					var cameraTransform = Camera.main.transform;
		
					childMenu = (Instantiate(showInfoMenuPrefab,cameraTransform.position,cameraTransform.rotation) as GameObject).GetComponent<Menu>();
					// The child menu is shown 0.1 s after it is created. Its menuParent link
					// points back to this menu.
					childMenu.Invoke("Show",0.1f);
					childMenu.menuParent = this;
					
					destroyChildMenuOnFinish = true;
					
					break;
				case MainCommand.Bravatro:
					Application.OpenURL("http://studio.example");
					// The menu shows itself again 2 s after the link opens. The iOS and Android
					// cases do not.
					Invoke("Show",2f);
					break;
				case MainCommand.iOS:
					Application.OpenURL("http://studio.example/applications/bowmaster/");
					break;
				case MainCommand.Android:
					Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.BowmasterTargetRange");
					break;
			}
		}
	}
	
	void FixedUpdate() {
		MenuFixedUpdate();
	}
	
	protected override void OnMenuReady() {
		base.OnMenuReady();
	}
	
	/// <summary>
	/// Only touches on objects outside the menu board reach this method. Each of the three handled
	/// names sets mainCommand before Hide, and Finish acts on it later.
	/// </summary>
	protected override void ProcessNonMenuBoardTouchBegan (int _fingerId, Vector3 hitPosition, GameObject touchedObject) {
	
		if(touchedObject.name == "StartBoard") {
		
			startBoardPushSound.Play();
		
			// The push is along the menu's forward axis at the board's own position, so the board
			// swings without spinning.
			touchedObject.rigidbody.AddForceAtPosition(kPushStartForce*transform.forward,touchedObject.transform.position);
			mainCommand = MainCommand.Start;
			
			Hide();
			
			if(OnGameAboutToStart != null) {
				// The event fires after Hide and carries the board's current player count and
				// range.
				OnGameAboutToStart(mainMenuBoard.GetNumberOfPlayers(),mainMenuBoard.GetRange());
			}
		} else if(touchedObject.name == "CgButton") {
			buttonPressSound.Play();
			Go.killAllTweensWithTarget(cgButtonTransform);
			Go.to(cgButtonTransform,kButtonAnimDuration,new GoTweenConfig().localPosition(origCgButtonPos-0.2f*Vector3.forward));
			// In the web player both side buttons open store links instead of their usual
			// commands.
			mainCommand = Application.isWebPlayer ? MainCommand.Android : MainCommand.Bravatro;
			Hide();
		} else if(touchedObject.name == "InfoButton") {
			buttonPressSound.Play();
			Go.killAllTweensWithTarget(infoButtonTransform);
			Go.to(infoButtonTransform,kButtonAnimDuration,new GoTweenConfig().localPosition(origInfoButtonPos-0.2f*Vector3.forward));
			mainCommand = Application.isWebPlayer ? MainCommand.iOS : MainCommand.Info;
			Hide();
		}
	}
	
	/// <summary>
	/// Makes the horns and board dynamic from rest, then moves them under the menu root. After that
	/// the slider's motion no longer carries them, and only physics moves them.
	/// </summary>
	void ReleaseLever() {
		
		leftHornRigidbody.isKinematic = false;
		rightHornRigidbody.isKinematic = false;
		startBoardRigidbody.isKinematic = false;
		
		leftHornRigidbody.velocity = Vector3.zero;
		leftHornRigidbody.angularVelocity = Vector3.zero;
		
		rightHornRigidbody.velocity = Vector3.zero;
		rightHornRigidbody.angularVelocity = Vector3.zero;
		
		startBoardRigidbody.velocity = Vector3.zero;
		startBoardRigidbody.angularVelocity = Vector3.zero;
		
		leftHornTransform.parent = transform;
		rightHornTransform.parent = transform;
		startBoardTransform.parent = transform;
				
	}
	
	protected override void SlideIn() {
		base.SlideIn();
		
		Singletons.musicManager.FadeTo(MusicManager.Song.MainMenu);
		
		maxSmallSliderOffset = float.NegativeInfinity;
		hasPlayedSmallHitTopSound = false;
	
		// ExpoInOut after kSmallMenuSlideInDelay. The lever release is timed separately.
		Go.to(this,kSlideInDuration,new GoTweenConfig().floatProp("smallMenuPosition",shownOffset).setEaseType(GoEaseType.ExpoInOut).setDelay(kSmallMenuSlideInDelay));
		Invoke("ReleaseLever",kReleaseLeverTime);
	}
	
	/// <summary>
	/// The small menu is tweened back to 0 (hidden) on its own shorter delay. The main slide-out
	/// then follows with the given delay.
	/// </summary>
	protected override void SlideOut(float delay = kMenuSlideOutDelay) {
		Go.to(this,kSlideOutDuration,new GoTweenConfig().floatProp("smallMenuPosition",0f).setEaseType(GoEaseType.QuadInOut).setDelay(kSmallMenuSlideOutDelay));
		
		base.SlideOut(delay);
	}
		
	void Update() {
		MenuUpdate();
		
		// MenuUpdate still runs while hidden, but the swing-sound logic does not.
		if(state == State.Hidden) {
			return;
		}
		
		
		
		float currAngularSpeed = leftHornRigidbody.angularVelocity.x;
		float currHornAngle = leftHornTransform.localEulerAngles.x;
		
		// detect change in direction
		if(lastAngularSpeed == 0f || ((Mathf.Sign(currAngularSpeed) != Mathf.Sign(lastAngularSpeed)) && Mathf.Abs(currHornAngle % 360f) < 5f && Mathf.Abs(currAngularSpeed) > kMinimumSwingSpeed && !swingBackSound.isPlaying && !swingFrontSound.isPlaying)) {
			// Volume grows with speed and is capped at 1. A speed of 0.75 rad/s gives a volume of
			// 0.5.
			float intensity = Mathf.Clamp01(Mathf.Abs(currAngularSpeed)/1.5f);
			
			if(Mathf.Sign(currAngularSpeed) > 0f) {
				swingFrontSound.volume = intensity;
				swingFrontSound.Play();
			} else {
				swingBackSound.volume = intensity;
				swingBackSound.Play();
			}
			
			lastAngularSpeed = currAngularSpeed;
			
		}
		
	}
}
