using UnityEngine;
using System;

/// <summary>
/// This is used for the Merry Fives minigame, it allows to controll the two camera axes
/// and makes you to be able to point in the desired direction
/// </summary>
public class CenteredLookController : MonoBehaviour {
	/// <summary>
	/// Higher values make the response flatten near full tilt: with exponent 1.5, an axis of 0.5
	/// gives 1 - 0.5^1.5 ≈ 0.65 of maximumAngle.
	/// </summary>
	public float					sensitivityExponent			= 1.5f;
	/// <summary>
	/// Largest yaw offset in degrees from the original own rotation, reached when the clamped axis
	/// is at -1 or 1.
	/// </summary>
	public float					maximumAngle				= 10;
	/// <summary>
	/// Multiplied by deltaTime as the lerp factor, so at 60 fps and 5 it closes about 8% of the gap
	/// each frame.
	/// </summary>
	public float					angleSmoothness				= 5;
	public float					kEditorSensitivity			= 10;

	private Vector3					originalCameraLocalEuler;
	private Quaternion				originalOwnLocalRotation;
	/// <summary>
	/// Hides Component.transform with a cached reference that Awake fills, so nothing may read it
	/// before Awake runs.
	/// </summary>
	private Transform				transform;
	private Transform				cameraTransform;
	private Vector3					mousePositionWhenButtonDown;

	private Action					onComplete;

	/// <summary>
	/// Caches both components reference and original local rotations
	/// </summary>
	void Awake() {
		// Cache the components reference
		transform = base.transform;
		// Stores the original local rotations
		originalOwnLocalRotation = transform.localRotation;
		// Requires a direct child named "Camera"; without it the next line throws and nothing else
		// in Awake is set.
		cameraTransform = transform.Find( "Camera" );
		originalCameraLocalEuler = cameraTransform.localEulerAngles;
	}


	/// <summary>
	/// Centers the view (the both camera axes) taking an optional callback
	/// </summary>
	/// <param name="duration">Duration.</param>
	/// <param name="onComplete">On complete.</param>
	public void CenterView( float duration, Action onComplete = null ) {
		// Stored even when null, so a later OnCentered from an earlier call runs the most recent
		// callback instead.
		this.onComplete = onComplete;

		// Camera vertical tween
		Go.killAllTweensWithTarget( cameraTransform );
		// Only the pitch is zeroed; the original yaw and roll of the camera are kept.
		Go.to( cameraTransform, duration, new GoTweenConfig().localRotation( Quaternion.Euler( 0, originalCameraLocalEuler.y, originalCameraLocalEuler.z ) ).setEaseType( GoEaseType.SineInOut ) );

		// Own horizontal tween
		Go.killAllTweensWithTarget( transform );
		// OnCentered, which snaps both rotations exactly, runs only when a callback is given.
		if( onComplete != null ) {
			Go.to( transform, duration, new GoTweenConfig().localRotation( originalOwnLocalRotation ).onComplete( t => OnCentered() ).setEaseType( GoEaseType.SineInOut ) );
		} else {
			Go.to( transform, duration, new GoTweenConfig().localRotation( originalOwnLocalRotation ).setEaseType( GoEaseType.SineInOut ) );
		}
	}
		
	/// <summary>
	/// Similar to the previous method, but instead it uses the current rotation axes it has
	/// to create a dynamic flow when centering the view
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	public void CenterView( Action	onComplete ) {
		// Duration grows with the distance to cover: 45 degrees of pitch gives 0.1 + 0.5 = 0.6
		// seconds.
		float	verticalDuration	= 0.1f + Mathf.Abs( MiscUtilities.NormalizeDegAngle( cameraTransform.localRotation.eulerAngles.x ) ) / 90.0f;
		float	horizontalDuration	= 0.1f + Mathf.Abs( MiscUtilities.NormalizeDegAngle( transform.localRotation.eulerAngles.y - originalOwnLocalRotation.eulerAngles.y ) ) / 90.0f;

		CenterView( Mathf.Max( verticalDuration, horizontalDuration ), onComplete );
	}

	/// <summary>
	/// Helper method for wrapping the angles
	/// </summary>
	/// <returns>The angle.</returns>
	/// <param name="angle">Angle.</param>
	/// <param name="min">Minimum.</param>
	/// <param name="max">Max.</param>
	public static float ClampAngle( float angle, float min, float max ) {
		// Wraps by a single turn only, so inputs beyond ±720 stay outside the range before the
		// clamp.
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp (angle, min, max);
	}

	/// <summary>
	/// Calculates the corresponding displacements for the horizontal axis
	/// using the device accelerometer (or a mouse in the editor)
	/// </summary>
	public void CustomUpdate() {
		// Must be called every frame by the owner, since it eases toward the target through a
		// deltaTime-scaled lerp.
		float horizontalAxis = 0;
		if( Application.isWebPlayer ) {
			// Absolute mouse offset from the screen centre: 1000 pixels right at sensitivity 10
			// gives 0.5.
			horizontalAxis = Mathf.Clamp( 0.00005f * kEditorSensitivity * ( Input.mousePosition.x - Screen.width / 2.0f ), -1, 1 );
		} else if( Singletons.guiManager.useEditorControls ) {
			if( Input.GetMouseButtonDown( 2 ) ) {
				// The press frame only records the anchor, so the axis stays 0 on that frame.
				mousePositionWhenButtonDown = Input.mousePosition;
			} else if( Input.GetMouseButton( 2 ) ) {
				// Relative to the press point, at twice the web-player gain: 500 pixels of drag at
				// sensitivity 10 gives 0.5.
				horizontalAxis = Mathf.Clamp( ( 0.0001f * kEditorSensitivity * ( Input.mousePosition - mousePositionWhenButtonDown ) ).x, -1, 1 );
			}
		} else {
			horizontalAxis = Input.acceleration.x;
		}

		// Accelerometer readings can pass ±1, and the Pow below needs 1 - |axis| to stay
		// non-negative.
		horizontalAxis = Mathf.Clamp( horizontalAxis, -1, 1 );

		float initAngle = transform.localEulerAngles.y;
		// An axis of exactly 0 takes the +1 branch, but the magnitude is then 0, so the target is
		// the original yaw.
		float finalAngle = originalOwnLocalRotation.eulerAngles.y + ( ( horizontalAxis < 0 ) ? -1 : 1 ) * maximumAngle * ( 1 - Mathf.Pow( 1 - Mathf.Abs( horizontalAxis ), sensitivityExponent ) );
			
		// Pitch and roll of this object are forced to zero here; only yaw is driven.
		transform.localRotation = Quaternion.Euler( 0, Mathf.LerpAngle( initAngle, finalAngle, Time.deltaTime * angleSmoothness ), 0 );
	}

	/// <summary>
	/// When the view has been centered, it resets its values, and calls the callback if any
	/// </summary>
	private void  OnCentered(){
		// Snaps to the exact end values in case the tween stopped short.
		cameraTransform.localRotation = Quaternion.Euler( 0, originalCameraLocalEuler.y, originalCameraLocalEuler.z );
		transform.localRotation = originalOwnLocalRotation;
		if( onComplete != null ) {
			onComplete();				
		}
	}

	/// <summary>
	/// Restores the original camera rotation
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	public void  RestoreView(Action onComplete){
		// Without a callback the camera is restored at once, with no tween.
		if( onComplete == null ) {
			cameraTransform.localEulerAngles = originalCameraLocalEuler;
		} else {
			// Duration is based on the original pitch, not the current one, so it is the same
			// every call.
			float	verticalDuration	= 0.3f + Mathf.Abs( MiscUtilities.NormalizeDegAngle( originalCameraLocalEuler.x ) ) / 90.0f;
			// Camera vertical tween
			Go.killAllTweensWithTarget( cameraTransform );
			// Tweens the whole original euler, pitch included, unlike CenterView, which zeroes the
			// pitch.
			Go.to( cameraTransform, verticalDuration, new GoTweenConfig().localRotation( originalCameraLocalEuler ).onComplete( t => onComplete() ).setEaseType( GoEaseType.SineInOut ) );
		}
	}
}
