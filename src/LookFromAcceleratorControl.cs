/*
 * Turns device tilt, mouse movement or keys into camera look input every frame. Awake picks one of
 * two paths. A CenteredLookController is driven by Update through CustomUpdate and receives
 * CenterView and RestoreView. Otherwise a pair of MouseLookiPhone components are disabled and
 * driven from Update with the same input through SetInput and CustomUpdate. No input is applied
 * while IsStartingPosition is false or the GUI manager has controls frozen.
 */
using UnityEngine;
using System;

public class LookFromAcceleratorControl : MonoBehaviour
{
	public float SlowDownFactor
	{
		set{ slowDownFactor = value;}
	}

	// Used for rolling acceleration filtering
	// https://developer.apple.com/library/ios/#technotes/tn2010/tn2103.html
	private const float kFilteringFactor = 0.5f;
	
	private float slowDownFactor = 0.4f;
	private bool isStartingPosition = true;
	public float horizRotSpeed = 1.0f;
	public float vertRotSpeed = 0.5f;
	public MouseLookiPhone horizontalRotation;
	public MouseLookiPhone verticalRotation;
	public bool useCenteredLookController = false;
	/// <summary>
	/// Fetched only when useCenteredLookController is set; otherwise it stays null, and CenterView
	/// and RestoreView do nothing.
	/// </summary>
	private CenteredLookController centeredLookController;
	public bool IsStartingPosition 
	{ 
		get {return isStartingPosition;}
		set {isStartingPosition = value;}
	}
	private Vector3 lastMousePosition;
	
	private Vector3 rollingAcceleration;
	private float originalVerticalAngle;

	public float kEditorSensitivity = 10.0f;
	private GUIManager guiManager;
	
	void Awake()
	{
		guiManager = Singletons.guiManager;
		
		if(useCenteredLookController)
		{
			centeredLookController = GetComponent<CenteredLookController>();
			
			//don't turn sideways in the web player
			if(Application.isWebPlayer)
				centeredLookController.maximumAngle = 0;
		}
		else
		{
			if(horizontalRotation)
				horizontalRotation.enabled = false;
			
			if(verticalRotation)
				verticalRotation.enabled = false;
		}
	}
	
	public void CenterView(Action onComplete)
	{
		if(useCenteredLookController)
			centeredLookController.CenterView(onComplete);
	}
	
	void OnEnable()
	{
		// Re-enables input and resets both rotators each time the component is enabled.
		isStartingPosition = true;
		
		if(horizontalRotation)
			horizontalRotation.Reset();
		if(verticalRotation)
			verticalRotation.Reset();
	}
	
	
	public void RestoreView(Action onComplete)
	{	
		if(useCenteredLookController)
			centeredLookController.RestoreView(onComplete);
	}
	
	void Update()
	{	
		if(!IsStartingPosition || Singletons.guiManager.areControlsFrozen)
		{
			// The mouse position is still tracked while frozen, so a middle-button drag after
			// unfreezing does not jump by the movement made in the meantime.
			lastMousePosition = Input.mousePosition;
			return;
		}
	
		//use the CenteredLookController to rotate instead of the mouselook_iphone
		if(useCenteredLookController)
		{
			centeredLookController.CustomUpdate();
			return;
		}
		
		Vector2 input = Vector2.zero;
		if (Application.isWebPlayer)
		{
			// Uses the offset from screen centre, so holding the mouse right of centre keeps
			// turning right.
			input = kEditorSensitivity * Time.deltaTime * (Input.mousePosition - new Vector3(Screen.width*0.5f, Screen.height*0.5f)); //cam is centered on mouse
		}
		else if (guiManager.useEditorControls)
		{	
			if (Input.GetMouseButton(2))
				input = kEditorSensitivity * Time.deltaTime * (Input.mousePosition - lastMousePosition);
			else if (Input.GetKey(KeyCode.LeftShift)) 
				input = new Vector2(0.5f*Input.GetAxis("Horizontal"), 0.5f*Input.GetAxis("Vertical"));	

			lastMousePosition = Input.mousePosition;
		}
		else
		{
			Vector3 acceleration = Input.acceleration;
			// Low-pass filter: each frame keeps half the new reading and half the previous value.
			// For example, a constant x of 0.4 starting from 0 gives 0.2, then 0.3, then 0.35.
			rollingAcceleration = (kFilteringFactor * acceleration) + (1.0f - kFilteringFactor)*rollingAcceleration;
	
			// Adding 0.75 to y makes a y reading of −0.75 the neutral tilt. The factor
			// 20·deltaTime keeps the turn rate independent of frame rate.
			input = new Vector2(20*Time.deltaTime*rollingAcceleration.x*horizRotSpeed*slowDownFactor, 
								20*Time.deltaTime*-(rollingAcceleration.y+0.75f)*vertRotSpeed*slowDownFactor);
		}
		
		// Rotate iPhone view
		if(horizontalRotation != null)
		{
			horizontalRotation.SetInput(input);
			horizontalRotation.CustomUpdate();
		}
		if(verticalRotation != null)
		{
			verticalRotation.SetInput(input);
			verticalRotation.CustomUpdate();
		}
	}	
}
