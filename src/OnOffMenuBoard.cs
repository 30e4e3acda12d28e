using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Two-sided flip board bound to a bool property on ConfigurationManager; a tap flips it in two
/// tweened halves and writes the new value at the start of the flip.
/// </summary>
public class OnOffMenuBoard : MenuBoard {
	const float kTurnDuration = 0.5f;
	const float kIconScale = 0.8f;
	string settingName;		// setting name of the connected configuration property
	
	enum State {
		ShowingOn,
		ShowingOff,
		Turning	// neither one (moving)
	}
	State state = State.ShowingOn;
	State oldState;	// before the state changed to Turning
	bool tappedRight;
	
	GameObject onTextGO;
	GameObject offTextGO;
	Transform topHingeRingTransform;
	Transform bottomHingeRingTransform;
	static GameObject sTopHingePrefab;
	SoundSource rotateSound;
	SoundSource hitSound;
	
	public void DoLayout(int index, ref float y, bool isLowest) {
		base.DoLayout(index, ref y);
		
		// now move the rings properly
		topHingeRingTransform.parent = parentMenu.menuSliderTransform;
		// The lowest board has no board below to hang from its bottom ring, so that ring is hidden
		// instead of reparented.
		if (isLowest) {	// this is the lowest menu board; disable the bottom ring
			bottomHingeRingTransform.gameObject.SetActive(false);
		}
		else {
			bottomHingeRingTransform.parent = parentMenu.menuSliderTransform;
		}
	}
	
	public void Initialize(string settingName, Menu parentMenu, GameObject iconOnPrefab, GameObject iconOffPrefab, string onTextId, string offTextId) {
		base.Initialize(parentMenu, iconOnPrefab, onTextId);
		
		this.settingName = settingName;
		
		boardGO = transform.Find("Panel").gameObject;
		
		onTextGO = transform.Find("Text").gameObject;
		offTextGO = transform.Find("OffText").gameObject;
		offTextGO.GetComponent<TextMesh>().text = TranslationManager.Instance.GetText(offTextId);
		
		// associate with the parent
		transform.parent = parentMenu.menuSliderTransform;
		
		if (iconOnPrefab) {
			icon.transform.localPosition = new Vector3(-0.4194208f, 0f, 0.06459037f);
			icon.transform.localScale *= transform.localScale.y * kIconScale;
		}
		
		// "paint" off icon as well
		if (iconOffPrefab) {
			GameObject iconOffGO = Instantiate(iconOffPrefab, transform.position, transform.rotation) as GameObject;
			iconOffGO.transform.parent = transform;
			iconOffGO.transform.localPosition = new Vector3(-0.4194208f, 0f, 0.06459037f);
			iconOffGO.transform.RotateAround(transform.position, transform.up, 180f);
			iconOffGO.transform.localScale *= transform.localScale.y * kIconScale;
		}
		
		SetStateAndRotation();
		
		// add two top hinge rings
		if (sTopHingePrefab == null) {
			sTopHingePrefab = Resources.Load("Menus/OnOffBoardTopHinge") as GameObject;
		}
		// Rings sit half the board height above and below its centre, at the hinge edges.
		GameObject topRingGO = Instantiate(sTopHingePrefab, transform.position + (transform.up * 0.5f * GetHeight()), transform.rotation) as GameObject;
		topHingeRingTransform = topRingGO.transform;
		topHingeRingTransform.parent = transform;
		
		GameObject bottomRingGO = Instantiate(sTopHingePrefab, transform.position - (transform.up * 0.5f * GetHeight()), transform.rotation) as GameObject;
		bottomHingeRingTransform = bottomRingGO.transform;
		// The board's rotation, turned upside down.
		bottomHingeRingTransform.rotation = transform.rotation * Quaternion.Euler(0f, 0f, 180f);	// to flip it around
		bottomHingeRingTransform.parent = transform;
		
		// get a hold of the sound players
		Transform soundsParentTransform = parentMenu.menuSliderTransform.Find("MenuSounds");
		rotateSound = soundsParentTransform.Find("Rotate").GetComponent<SoundSource>();
		hitSound = soundsParentTransform.Find("HitBoard").GetComponent<SoundSource>();
	}
	
	/// <summary>
	/// At the 90/270 degree midpoint the board is edge-on, so swapping the visible text here hides
	/// the switch.
	/// </summary>
	private void OnTurnFirstHalfComplete() {
		bool hasTurnedToOn = (oldState == State.ShowingOff);
		offTextGO.SetActive(!hasTurnedToOn);
		onTextGO.SetActive(hasTurnedToOn);
		// now turn back to the flat state
		float rotationHalfYEnd = hasTurnedToOn ? 0f : 180f;
		Go.to(transform, kTurnDuration / 2f, new GoTweenConfig().localRotation(new Vector3(0f, rotationHalfYEnd, 0f)).setEaseType(GoEaseType.SineOut).onComplete(t => OnSecondHalfTweenComplete(t)));
	}
	
	private void OnTurnSecondHalfComplete() {
		// Leaves Turning only after the second half, so taps during the whole flip are ignored.
		state = (oldState == State.ShowingOn) ? State.ShowingOff : State.ShowingOn;
	}
		
	public override bool ProcessTouchBegan(int _fingerId, Vector3 hitPosition, GameObject touchedObject) {
		// Ignore taps mid-flip; the touch is not consumed.
		if (state == State.Turning) {
			return false;
		}
		// determine how we tapped
		bool tappedLeftSide = boardGO.transform.InverseTransformPoint(hitPosition).x < 0f;
		// Which side counts as "right" depends on whether the board faces away from or toward the
		// slider, so the hit side is combined with the facing.
		tappedRight = tappedLeftSide == (transform.parent.InverseTransformDirection(transform.forward).z > 0f);
		
		// start from the flat rotation of the side currently shown
		float shownSideYAngle = (state == State.ShowingOn) ? 0f : 180f;
		transform.localEulerAngles = new Vector3(0f, shownSideYAngle, 0f);
		
		// figure which way is the shortest to turn to the other side
		float selfTurnAmt = 0f;
		if (state == State.ShowingOff) {
			selfTurnAmt = tappedRight ? 90f : 270f;
		}
		else {
			selfTurnAmt = tappedRight ? 270f : 90f;
		}
		Go.killAllTweensWithTarget(transform);
		Go.to(transform, kTurnDuration / 2f, new GoTweenConfig().localRotation(new Vector3(0f, selfTurnAmt, 0f)).setEaseType(GoEaseType.SineIn).onComplete(t => OnFirstHalfTweenComplete(t)));
		
		// set the setting we're tracking
		oldState = state;
		GoTweenUtils.setterForProperty<Action<bool>>(ConfigurationManager.Instance, settingName)(oldState == State.ShowingOff);
		ConfigurationManager.Instance.SendOnConfigurationChangedEvent();
		
		state = State.Turning;
		rotateSound.Play();
		hitSound.Play();
		
		return true;	// touch consumed
	}
	
	// call when menu is coming in
	public void SetStateAndRotation() {
		bool isOn = GoTweenUtils.getterForProperty<Func<bool>>(ConfigurationManager.Instance, settingName)();
		state = isOn ? State.ShowingOn : State.ShowingOff;
		// set local rotation to side with no turn angle (was set previously when flipping)
		float rotationHalfYEnd = isOn ? 0f : 180f;
		transform.localEulerAngles = new Vector3(0f, rotationHalfYEnd, 0f);
		
		offTextGO.SetActive(!isOn);
		onTextGO.SetActive(isOn);
	}
	
	void OnSecondHalfTweenComplete(AbstractGoTween t) {
		OnTurnSecondHalfComplete();
	}
	
	void OnFirstHalfTweenComplete(AbstractGoTween t) {
		OnTurnFirstHalfComplete();
	}
}
