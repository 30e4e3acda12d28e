/*
 * Runs the main board's two controls: four range buttons and a player-count slider. MainMenu calls
 * Initialize once, and after that the shared touch methods route touches here. Each control tracks
 * its own finger id, where -1 means free. The slider follows the finger in Update, and on release
 * it snaps to the nearest of four slots, which sets a count from 1 to 4. GetRange and
 * GetNumberOfPlayers report the current choices.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MainMenuBoard : MenuBoard {

	private const float kButtonAnimDuration = 0.05f;
	private const float kSliderSpeed = 60f;
	private const float kTeleportDuration = 0.1f;
	
	public float kPressedOffset = 7.5f;
	
	/// <summary>
	/// Indexes 0 to 3 are Near, Mid, Far and FarWind. These indexes are what GetRange casts to
	/// TargetRangeGame.Range.
	/// </summary>
	private GameObject[] buttons = new GameObject[4];
	private Vector3[] originalPositions = new Vector3[4];
	private Vector3[] slotPositions = new Vector3[4];
	private List<Material>[] buttonMaterials = new List<Material>[4];
	
	private float maxSliderX;
	private Vector3 sliderStartLocalPos;
	
	/// <summary>
	/// Holds 1 until the first slider release.
	/// </summary>
	private int selectedPlayerNumber = 1;
	private int selectedButton;
	
	private int sliderFingerId = -1;
	private int buttonFingerId = -1;
	
	private Vector3 targetLocalPosition;
	
	private GameObject sliderFrame;
	private Transform playerNumberSliderTransform;
	
	private SoundSource slideMetalSound;
	private SoundSource sliderHitEdgeSound;
	private SoundSource sliderStopSound;
	private SoundSource buttonPressSound;
	
	private bool wasSliderFarEnoughAwayFromBrackets;
	private bool wasLastMoveToTheLeft;
	private float timeSinceLastSliderMovement;
	
	public int GetNumberOfPlayers() {
		return selectedPlayerNumber;
	}
	
	public TargetRangeGame.Range GetRange() {
            // The cast holds only while the button order matches the Range enum order.
            return (TargetRangeGame.Range)selectedButton;
        }
	
	/// <summary>
	/// Converts the hit point into the slider parent's space and clamps x to ±maxSliderX. The edge
	/// sound plays on reaching a limit only if the slider had first moved 0.02 inside both limits,
	/// so a finger resting on the edge does not replay it.
	/// </summary>
	private void ComputeTargetLocalPosition(Vector3 hitPosition) {
	
		Vector3 inverseHitPoint = playerNumberSliderTransform.parent.InverseTransformPoint(hitPosition);
		float x = inverseHitPoint.x;
		
		bool isSliderAtMaxPosition = x <= -maxSliderX || x >= maxSliderX;
		
		if(isSliderAtMaxPosition) {
			
			if(wasSliderFarEnoughAwayFromBrackets) {
				
				slideMetalSound.Stop();
				sliderHitEdgeSound.Play();
			}
			
			wasSliderFarEnoughAwayFromBrackets = false;
		} else if(x > -maxSliderX + 0.02f && x < maxSliderX - 0.02f) {
			wasSliderFarEnoughAwayFromBrackets = true;
		}
		
		targetLocalPosition = new Vector3(Mathf.Clamp(x,-maxSliderX,maxSliderX),sliderStartLocalPos.y,sliderStartLocalPos.z);
	}
	
	/// <summary>
	/// Needs parentMenu.menuSliderTransform to contain "MenuSounds". The saved range is restored
	/// before UpdateButtons shows it.
	/// </summary>
	public void Initialize(Menu parentMenu) {
		base.Initialize(parentMenu, null, null);
		
		selectedButton = ConfigurationManager.Instance.targetRangeRange;
		
		boardGO = gameObject;
		
		transform.parent = parentMenu.menuSliderTransform;
		
		var rangeFrame = transform.Find("RangeFrame");
		
		buttons[0] = rangeFrame.Find("ButtonNear").gameObject;
		buttons[1] = rangeFrame.Find("ButtonMid").gameObject;
		buttons[2] = rangeFrame.Find("ButtonFar").gameObject;
		buttons[3] = rangeFrame.Find("ButtonFarWind").gameObject;
		
		for(var i = 0;i < 4;i++) {
			
			originalPositions[i] = buttons[i].transform.localPosition;
			
			buttonMaterials[i] = new List<Material>();
			buttonMaterials[i].Add(buttons[i].transform.Find("WoodenFrame").gameObject.renderer.material);
			buttonMaterials[i].Add(buttons[i].transform.Find("MetalBrackets").gameObject.renderer.material);
			buttonMaterials[i].Add(buttons[i].transform.Find("Bolts").gameObject.renderer.material);
		}
		
		UpdateButtons();
		
		var menuSounds =  parentMenu.menuSliderTransform.Find("MenuSounds");
		
		slideMetalSound = menuSounds.Find("MetalSlide").GetComponent<SoundSource>();
		sliderHitEdgeSound = menuSounds.Find("MetalSlideHitEdge").GetComponent<SoundSource>();
		sliderStopSound = menuSounds.Find("MetalSlideStop").GetComponent<SoundSource>();
		buttonPressSound = menuSounds.Find("ButtonPress").GetComponent<SoundSource>();
		
		sliderFrame = transform.Find("SliderFrame").gameObject;
		
		playerNumberSliderTransform = transform.Find("PlayerSlider");
		
		sliderStartLocalPos = playerNumberSliderTransform.localPosition;
		maxSliderX = Mathf.Abs(sliderStartLocalPos.x);
		
		// The slider's start x is treated as one end of its track. With a start x of 0.3, delta is
		// 0.2 and the slots fall at 0.3, 0.1, -0.1 and -0.3.
		var delta = maxSliderX/1.5f;
		
		for(var i = 0;i < 4;i++) {
			slotPositions[i] = new Vector3(sliderStartLocalPos.x-delta*i,sliderStartLocalPos.y,sliderStartLocalPos.z);
		}
		
	}
		
	void OnDestroy() {
		Go.killAllTweensWithTarget(playerNumberSliderTransform);
	}
	
	public override bool ProcessTouchBegan (int fingerId, Vector3 hitPosition, GameObject touchedObject) {
		
		// A range button is taken only while no other finger holds one. The slider frame can be
		// taken by a new finger at any time.
		if(buttonFingerId == -1) {
			for(int i = 0;i < 4;i++) {
				if(touchedObject == buttons[i]) {
					buttonFingerId = fingerId;
					buttonPressSound.Play();
					selectedButton = i;
					UpdateButtons();
					return true;
				}
			}
		}
		
		if(touchedObject == sliderFrame) {
			sliderFingerId = fingerId;
			ComputeTargetLocalPosition(hitPosition);
			return true;
		}
		
		return false;
	}
	
	public override void ProcessTouchEnded (int fingerId) {
		if(fingerId == sliderFingerId) {
			
			var targetX = targetLocalPosition.x;
			
			var minDist = float.PositiveInfinity;
			selectedPlayerNumber = -1;
			
			for(var i = 0;i < 4;i++) {
				var currDist = Mathf.Abs(slotPositions[i].x-targetX);
				// The strict comparison means a tie keeps the lower slot. For example, a target x
				// of 0.05 against the slots above gives distances 0.25, 0.05, 0.15 and 0.35, so
				// the count becomes 2.
				if(selectedPlayerNumber == -1 || currDist < minDist) {
					minDist = currDist;
					selectedPlayerNumber = i+1;
				}
			}
			
			sliderStopSound.Play();
			
			// Replaces any earlier snap tween so two tweens never move the slider at once.
			Go.killAllTweensWithTarget(playerNumberSliderTransform);
			Go.to(playerNumberSliderTransform,kTeleportDuration,new GoTweenConfig().localPosition(slotPositions[selectedPlayerNumber-1]));
			
			sliderFingerId = -1;
		} else if(fingerId == buttonFingerId) {
			
			buttonFingerId = -1;
		}
	}
	
	public override bool ProcessTouchMoved(int _fingerId, Vector3 hitPosition, GameObject touchedObject) {
		if(_fingerId != sliderFingerId) {
			return false;
		}
		
		ComputeTargetLocalPosition(hitPosition);
		
		return true;
	}
	
	void Update() {
		// The slider follows the finger only while a finger holds it. After release, the snap
		// tween moves it instead.
		if(sliderFingerId != -1) {
			UpdateSlider();
		}
	}
	
	void UpdateButtons() {
		for(var i = 0;i < 4;i++) {
			var t = buttons[i].transform;
		
			// The selected button is pushed back along local z by 0.01 × kPressedOffset (0.075 at
			// the default) and tinted grey. All the others return to their original positions and
			// white.
			var targetPosition = (i == selectedButton) ? originalPositions[i] + new Vector3(0f,0f,0.01f*-kPressedOffset) :
				originalPositions[i];
			
			Go.killAllTweensWithTarget(t);
			Go.to(t,kButtonAnimDuration,new GoTweenConfig().localPosition(targetPosition));
			
			foreach(var material in buttonMaterials[i]) {
				material.color = (i == selectedButton) ? Color.grey : Color.white;
			}
		}
	}
	
	void UpdateSlider() {
		timeSinceLastSliderMovement += Time.deltaTime;
		
		Go.killAllTweensWithTarget(playerNumberSliderTransform);
		// Lerp clamps t to 1, so at 60 fps or slower the slider jumps straight to the target. At
		// 120 fps it covers half the gap each frame.
		playerNumberSliderTransform.localPosition = Vector3.Lerp(playerNumberSliderTransform.localPosition,targetLocalPosition,Time.deltaTime*kSliderSpeed);
		
	} 
}
