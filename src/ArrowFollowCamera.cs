/*
 * Steers a camera that trails a flying arrow and then frames whatever the arrow hits. Follow
 * subscribes to the arrow's events, places the camera at once and starts a field-of-view tween
 * chain. While flying, LateUpdate calls Move each frame to trail the arrow and adds a wind-scaled
 * wobble to the child "Camera" transform. A hit event records the hit point and view line and
 * picks a state: ground and stationary targets are orbited in LateUpdate, and moving targets are
 * pivoted around in FixedUpdate. stateTime, reset on each state change, drives zoom, orbit angle
 * and rotation easing, and hitShakeIntensity decays to zero in HitShake.
 */
using UnityEngine;

public class ArrowFollowCamera : MonoBehaviour
{
	const float kMaxAngle = 70.0f;
	const float kTerrainViewDistance = 3;
	public bool kUseParentPivot = false;
	
	public float pivotZoomOutPosSmooth = 5;
	public float pivotRotationSmooth = 4;
	public float cameraOrbitSpeed = 0.25f;
	public float mobShakeIntensity = 0;
	public float pivotZoomOutDuration = 6;
	public float kHitAnimDuration = 0.5f;
	public float kHitAnimFraction = 0.3f;
	public bool kUseInertiaPivot = true;
	
	public float kPositionShake = 1;
	public float kShakeDecay = 2;
	
	float kFlightShakePositionFactorMin = 0.0048f;
	float kFlightShakeRotationFactorMin = 1.1f;
	float kFlightTurbulenceMin = 3.99f;
	float kFlightShakePositionFactorMax = 0.022f;
	float kFlightShakeRotationFactorMax = 3.18f;
	float kFlightTurbulenceMax = 1.13f;
	
	public float kFovChangeDuration1 = 1.0f;
	public float kFovChangeDuration2 = 1.0f;
	public float kFlightFov = 75;
	
	Camera _camera;
	float _fov;
	/// <summary>
	/// The setter writes straight to _camera, so Initialize must have run first; the Go tweens
	/// animate this property by the name "fov".
	/// </summary>
	public float fov {
		get { return _fov; }
		set {
			_fov = value;
			_camera.fieldOfView = _fov;
		}
	}
	
	float vertOffset = 0.01611528f;
	/// <summary>
	/// The two follow buffers shrink the trailing distance and add height; they decay to zero while
	/// the arrow flies and are reset to their initial values otherwise.
	/// </summary>
	float followHorizontalBuffer;
	float kInitialHorizontalBuffer;
	float kFollowBufferHorizChangeSpeed = 40;
	float followVerticalBuffer = 1.0f;
	float kInitialVerticalBuffer;
	float kFollowBufferVertChangeSpeed = 2.2950816f;
	public float horizOffset = 0.2037f;
	float rotationSmoothSaturation;
	float hitStartViewDistance = 0.25f;
	float _animatedCameraDist;
	
	bool kJerkFromMobs = true;
	bool kOrbitMobs;
	/// <summary>
	/// The setter rebuilds cameraPositionWhenHit as a point this far back from hitPoint along the
	/// original view line, so hitPoint and originalViewDirection must be set before assigning, and
	/// tweening this property slides the hit camera along that line.
	/// </summary>
	public float animatedCameraDist {
		get {
			return _animatedCameraDist;
		}
		set {
			_animatedCameraDist = value;
			cameraPositionWhenHit = hitPoint - originalViewDirection * _animatedCameraDist;
		}
	}
	
	float positionSmooth = 150;
	float rotationSmooth = 2;
	float rotationSaturationRate = 1.25f;
	float originalFov;
	
	// Pivot.
	float pivotPositionSaturation = 1.0f;
	
	public float zoomOutSpeed = 0.4f;
	
	float kCameraRotationSpeed = 8.59f;
	
	bool cameraRotateLeft;
	
	Vector3 rotationAxis;
	Vector3 hitPoint;
	float stateTime;
	Vector3 cameraPositionWhenHit;
	Vector3 originalViewDirection, origViewDirNotNormalized;
	
	ArrowControls targetArrowControls;
	
	Transform targetTransform;
	Transform _transform;
	Transform cameraTransform;
	
	// Shake.
	Vector3 flightShakeVector;
	float hitShakeIntensity;
	float lastShakeSign;
	
	OverviewCameraScript overviewCameraScript;
	bool isInitialized;
	
	void Awake()
	{
		Initialize();
	}
	
	enum State
	{
		Following,
		WatchingStationaryTarget,
		WatchingMovingTarget,
		WatchingGround
	}
	
	State state;

	/// <summary>
	/// Resetting stateTime restarts every time-based ramp (zoom, orbit angle, rotation easing) for
	/// the new state.
	/// </summary>
	void ChangeToState(State newState)
	{
		state = newState;
		stateTime = 0;
	}

	/// <summary>
	/// Only the moving-target state runs here, at the fixed step; every other state is handled in
	/// LateUpdate.
	/// </summary>
	void FixedUpdate()
	{
		if (state != State.WatchingMovingTarget)
		{
			return;
		}
		
		stateTime += Time.fixedDeltaTime;
		ArrowTarget target = targetArrowControls.GetTarget();
		
		// Mathf.Lerp clamps its factor, so saturation starts at 1 and falls to 0.1 after four
		// seconds; at stateTime 2 the factor is 0.5, giving 0.55.
		pivotPositionSaturation = Mathf.Lerp(0.1f, 1, 1-0.25f * stateTime);

		if (kOrbitMobs)
		{
			Orbit(hitPoint, target.GetViewTargetPoint(targetArrowControls.ArrowTop), 0.025f, 6, 20);
		}
		else if (kUseParentPivot)
		{
			// Zoom-out distance grows linearly to the target's end view distance over
			// pivotZoomOutDuration; with the default 6, at 3 seconds it is half that distance.
			float zoomOutDistance = Mathf.Lerp(0, target.GetEndViewDistance(), stateTime / pivotZoomOutDuration);
			Vector3 lookOffset = new Vector3(0, 0.01f, 0);
			// In parent-pivot mode cameraPositionWhenHit and the view vector were converted into
			// the target's local space on the hit, so the result is applied as a local position
			// and the camera rides along with the moving target.
			Vector3 camTargetPos = cameraPositionWhenHit - origViewDirNotNormalized * zoomOutDistance + lookOffset;
			_transform.localPosition = Vector3.Lerp(_transform.localPosition, camTargetPos, Time.fixedDeltaTime * 5 * pivotZoomOutPosSmooth);
		}
		else if (kUseInertiaPivot)
		{
			Pivot(
				target.GetViewTargetPoint(targetArrowControls.ArrowTop),
				Mathf.Lerp(0, target.GetEndViewDistance(), stateTime / pivotZoomOutDuration),
				0.01f, 
				pivotZoomOutPosSmooth, 
				pivotRotationSmooth);
		}
		else
		{
			Pivot(
				target.GetViewTargetPoint(targetArrowControls.ArrowTop), 
				target.GetEndViewDistance(), 
				0.1f, 
				pivotZoomOutPosSmooth, 
				1);
		} 
		
		if (hitShakeIntensity > 0)
		{
			HitShake();
		}
		else
		{
			// With no shake left, the child camera's offset is cleared so it sits exactly on the
			// pivot.
			cameraTransform.localPosition = Vector3.zero;
		}
	}

	public void Follow(ArrowControls arrowControls)
	{
		// Awake also calls Initialize; the isInitialized guard makes the second call harmless and
		// covers Follow running before Awake.
		Initialize();
		
		targetArrowControls = arrowControls;
		targetTransform = arrowControls.transform;
		arrowControls.OnArrowEvent += OnArrowEvent;
		// Orbit rotates around this axis, which leans mostly up with a small forward tilt.
		rotationAxis = new Vector3(0, 0.8f, 0.2f).normalized;
		// Moving once here places the camera behind the arrow before the first LateUpdate.
		Move();

		overviewCameraScript.SetActiveCamera(transform);

		// The tween takes the field of view to kFlightFov, and its completion callback starts a
		// second tween back to originalFov.
		Go.to(this, kFovChangeDuration1, new GoTweenConfig().floatProp("fov", kFlightFov, false).onComplete(t => OnFovChangeComplete()).setEaseType(GoEaseType.SineIn));
	}
	
	void Initialize()
	{
		if (isInitialized)
		{
			return;
		}
		
		followHorizontalBuffer = kInitialHorizontalBuffer;
		
		_transform = transform;
		// This needs a child named "Camera" carrying a Camera component; shakes move that child so
		// the parent's follow position stays untouched.
		cameraTransform = _transform.Find("Camera");
		_camera = cameraTransform.camera;
		_camera.fieldOfView = OverviewCameraScript.GetDefaultFOV();
		originalFov = _fov = _camera.fieldOfView; 
		
		// The orbit direction is drawn once per camera and reused for every orbit it makes.
		cameraRotateLeft = Random.value < 0.5f;
		
		overviewCameraScript = Singletons.overviewCameraScript;
		
		flightShakeVector = Random.insideUnitCircle;
		isInitialized = true;
	}
	
	void LateUpdate()
	{
		// Without a target there is nothing to track, and the moving-target state belongs to
		// FixedUpdate.
		if (targetArrowControls == null || state == State.WatchingMovingTarget)
		{
			return;
		}

		stateTime += Time.deltaTime;
		switch (state)
		{
		case State.Following:
			Move();
		
			if (targetArrowControls.State == ArrowControls.EState.Flying)
			{
				// The buffers shrink at fixed rates and clamp at zero; the vertical buffer,
				// starting at 1 and losing 2.295 per second, reaches zero after about 0.44
				// seconds.
				followHorizontalBuffer -= kFollowBufferHorizChangeSpeed * Time.deltaTime;
				followVerticalBuffer -= kFollowBufferVertChangeSpeed * Time.deltaTime;
				
				if (followHorizontalBuffer < 0)
				{
					followHorizontalBuffer = 0;
				}
				
				if (followVerticalBuffer < 0)
				{
					followVerticalBuffer = 0;
				}
			}
			else
			{
				followHorizontalBuffer = kInitialHorizontalBuffer;
				followVerticalBuffer = kInitialVerticalBuffer;
			}
			
			float relativeWindStrength = Singletons.gameManager.GetRelativeWindStrength();
			// Mathf.Lerp clamps the wind strength to 0..1, so each shake parameter runs from its
			// Min value in calm air to its Max value in full wind.
			float turbulence = Mathf.Lerp(kFlightTurbulenceMin, kFlightTurbulenceMax, relativeWindStrength);
			float shakePositionFactor = Mathf.Lerp(kFlightShakePositionFactorMin, kFlightShakePositionFactorMax, relativeWindStrength);
			float shakeRotationFactor = Mathf.Lerp(kFlightShakeRotationFactorMin, kFlightShakeRotationFactorMax, relativeWindStrength);
			
			// The first factor ramps the shake in over 0.4 seconds (2.5 times 0.4 is 1); the sine
			// oscillates at 6 times turbulence radians per second.
			float inOutFactor = Mathf.Min(1, stateTime * 2.5f) * Mathf.Sin(6 * stateTime * turbulence); 
			
			float shakeSign = Mathf.Sign(inOutFactor);
			// On each rise from negative to positive there is a 40 percent chance of turning the
			// shake vector about the vertical axis by a random angle within plus or minus 15
			// degrees, so the wobble direction drifts instead of repeating.
			if (shakeSign != lastShakeSign && shakeSign == 1)
			{
				if (Random.value < 0.4f)
				{
					flightShakeVector = Quaternion.Euler(0,(0.5f - Random.value) * 30f,0) * flightShakeVector;
				}
			}
			
			cameraTransform.localPosition = shakePositionFactor * inOutFactor * flightShakeVector;
			// Roll follows the shake vector's x component, so sideways sway and tilt stay in step.
			cameraTransform.localEulerAngles = new Vector3(0,0, shakeRotationFactor * inOutFactor * flightShakeVector.x);
			
			lastShakeSign = shakeSign;
			break;
		
		case State.WatchingStationaryTarget:
			Orbit(
				cameraPositionWhenHit, 
				hitPoint, 
				0.025f, 
				targetArrowControls.GetTarget().GetZoomOutSpeed(),
				10);
			break;
		
		case State.WatchingGround:
			// Ground hits orbit with more height and a gentler rotation factor than stationary
			// targets.
			Orbit(cameraPositionWhenHit, hitPoint, 0.1f, 5 * zoomOutSpeed, 2);
			break;
		}
		
		if (hitShakeIntensity > 0)
		{
			HitShake();
		}
	}
	
	void Move()
	{
		// The follow point lies behind the arrow's horizontal heading by horizOffset minus the
		// horizontal buffer and above it by vertOffset plus a tenth of the vertical buffer.
		Vector3 followPosition = targetTransform.position + 
			(horizOffset - followHorizontalBuffer) * 
				MiscUtilities.GetHorizontalComponent(-targetTransform.forward).normalized +
			(vertOffset + followVerticalBuffer/10) * Vector3.up;
		
		// The camera moves only when the follow point is nearer the arrow than the camera already
		// is, so it closes in but never backs away.
		if (Vector3.Distance(followPosition, targetTransform.position) < 
			Vector3.Distance(_transform.position, targetTransform.position))
		{
			// At 60 frames per second the factor is 150 / 60 = 2.5, which Lerp clamps to 1, so the
			// camera effectively snaps to the follow point.
			_transform.position = Vector3.Lerp(_transform.position, followPosition, positionSmooth * Time.deltaTime);
		}
		
		Vector3 viewDirection = (targetArrowControls.ArrowTop - _transform.position).normalized;
		
		Quaternion lookRotation = Quaternion.LookRotation(viewDirection);
		// Rotation smoothing eases in from zero to full over 0.8 seconds (1 / 1.25) of state time.
		float smoothSaturation = Mathf.Lerp(0, 1, stateTime * rotationSaturationRate);
		_transform.rotation = Quaternion.Slerp(
			_transform.rotation, 
			lookRotation, 
			smoothSaturation * rotationSmooth * Time.deltaTime);
	}
	
	void OnArrowEvent(ArrowControls sender, ArrowControls.ArrowEvent _event)
	{
		// Events from any arrow other than the tracked one are ignored.
		if (sender == targetArrowControls)
		{
			switch (_event.Type)
			{
			case ArrowControls.ArrowEvent.EType.StopWatching:
				sender.OnArrowEvent -= OnArrowEvent;
				targetArrowControls = null;
				Go.killAllTweensWithTarget(this);

				Destroy(gameObject);
				break;
			
			case ArrowControls.ArrowEvent.EType.KilledTarget:
			case ArrowControls.ArrowEvent.EType.InjuredTarget:
			case ArrowControls.ArrowEvent.EType.HitScenery:
			case ArrowControls.ArrowEvent.EType.HitSceneryTarget:
				// Move runs first so the hit point and view line are taken from the camera's
				// latest pose; any FOV tweens are stopped so they no longer drive the field of
				// view after the hit.
				Move();
				Go.killAllTweensWithTarget(this);
				_camera.nearClipPlane = 0.01f;
				hitPoint = targetArrowControls.ArrowTop;
				origViewDirNotNormalized = hitPoint - _transform.position;
				originalViewDirection = origViewDirNotNormalized.normalized;
				
				ArrowTarget target = targetArrowControls.GetTarget();
				// Without a target the camera starts 0.25 units back; with a target and jerking
				// disabled it starts almost on the hit point.
				hitStartViewDistance = target ? target.GetStartViewDistance() : 0.25f;
				
				if (target && !kJerkFromMobs)
				{
					hitStartViewDistance = 0.01f;
				}
			
				animatedCameraDist = hitStartViewDistance;
			
				if (_event.Type == ArrowControls.ArrowEvent.EType.HitSceneryTarget)
				{
					// This branch calls methods on target directly, so it relies on GetTarget
					// returning a target for this event type.
					ChangeToState(target.IsGround() ? State.WatchingGround : State.WatchingStationaryTarget);
					// Shake scales with hit speed and caps at 1.2: a hit speed of 45 gives 0.5,
					// and anything from 108 up gives 1.2.
					hitShakeIntensity = target.ShouldShakeCamera() ? Mathf.Min(1.2f, sender.hitSpeed / 90) : 0;
				}
				else if (_event.Type == ArrowControls.ArrowEvent.EType.HitScenery || target == null)
				{
					ChangeToState(State.WatchingGround);
					hitShakeIntensity = 0;
				}
				else
				{
					ChangeToState(State.WatchingMovingTarget);
				
					if (kUseParentPivot)
					{
						// The camera is reparented to the target, and the hit position and view
						// vectors are converted into its local space, which FixedUpdate then uses
						// as local coordinates.
						cameraPositionWhenHit = _transform.position;
						_transform.parent = target.transform;
					
						cameraPositionWhenHit = _transform.parent.InverseTransformPoint(cameraPositionWhenHit);
						originalViewDirection = _transform.parent.InverseTransformDirection(originalViewDirection);
						origViewDirNotNormalized = _transform.parent.InverseTransformDirection(origViewDirNotNormalized);
					}
					else if (kJerkFromMobs)
					{
						// The distance tweens to kHitAnimFraction of its start over
						// kHitAnimDuration with an overshooting ease; with defaults 0.25 goes to
						// 0.075 in half a second, pulling the camera toward the hit point through
						// the property setter.
						Go.to(this, kHitAnimDuration, 
							new GoTweenConfig()
								.floatProp("animatedCameraDist", animatedCameraDist * kHitAnimFraction, false)
								.setEaseType(GoEaseType.BackOut));
					}
					
					// mobShakeIntensity defaults to 0, which gives no shake on mob hits unless it
					// is set.
					hitShakeIntensity = mobShakeIntensity * Mathf.Min(1.2f, sender.hitSpeed / 90);
				}
				stateTime = 0;
				break;
			
			default: break;
			}
		}
	}
	
	void OnFovChangeComplete()
	{
		Go.to(this, kFovChangeDuration2, 
			new GoTweenConfig()
			.floatProp("fov", originalFov, false).setEaseType(GoEaseType.SineIn));
	}
	
	void Orbit(Vector3 startTarget, Vector3 viewTarget, float height, float zoomOutSpeedFactor, float rotationSpeedFactor)
	{
		// The orbit angle grows with state time and is capped at 70 degrees; at 8.59 degrees per
		// second it reaches the cap after about 8.1 seconds.
		float deviation = kOrbitMobs ? 30 : kCameraRotationSpeed;
		float angle = stateTime * (cameraRotateLeft ? -deviation : deviation);
	
		if (Mathf.Abs(angle) > kMaxAngle)
		{
			angle = cameraRotateLeft ? -kMaxAngle : kMaxAngle;
		}
	
		// The orbit centre backs away from the start point along the unnormalized original view
		// vector, so the zoom-out rate scales with the view vector's length as well as
		// zoomOutSpeedFactor.
		Vector3 orbitTarget = startTarget - origViewDirNotNormalized * stateTime * zoomOutSpeedFactor;
		Vector3 originalCameraPosition = _transform.position;
		Quaternion originalCameraRotation = _transform.rotation;
		
		// The camera is moved to the orbit point only so RotateAround can swing it about hitPoint;
		// RotateAround also turns the transform, which is why the original position and rotation
		// were saved and are blended from below.
		_transform.position = orbitTarget;
		
		_transform.RotateAround(hitPoint, rotationAxis, angle);
		
		Vector3 newTargetPos = _transform.position + height * Vector3.up;
		// With the default orbit speed the blend factor is 5 times the frame time, so the camera
		// eases toward the orbit position instead of jumping.
		_transform.position = Vector3.Lerp(originalCameraPosition, newTargetPos, 20 * cameraOrbitSpeed * Time.deltaTime);
		Quaternion lookRotation = Quaternion.LookRotation(viewTarget - _transform.position);
		
		// Mob orbits rotate at full rate at once; other orbits ease their rotation in over 0.8
		// seconds.
		rotationSmoothSaturation = kOrbitMobs ? 1 : Mathf.Lerp(0, 1, stateTime * rotationSaturationRate);
		_transform.rotation = Quaternion.Slerp(originalCameraRotation, lookRotation, Time.deltaTime * rotationSmoothSaturation * rotationSpeedFactor);
	}
	
	void Pivot(Vector3 viewTarget, float targetDistance, float height, float zoomOutSpeed, float rotationSpeed)
	{
		if (kUseInertiaPivot)
		{
			// The inertia target is the hit camera position pushed back along the original view
			// vector by targetDistance, then raised by height.
			Vector3 target = cameraPositionWhenHit - origViewDirNotNormalized * targetDistance + height * Vector3.up;
			
			if (kJerkFromMobs)
			{
				// When jerking from mobs, the saturation ramp set in FixedUpdate is overridden and
				// position blending stays at full rate.
				pivotPositionSaturation = 1.0f;
			}
			
			_transform.position = Vector3.Lerp(_transform.position, target, Time.deltaTime * zoomOutSpeed * pivotPositionSaturation);
		}
		else
		{
			Vector3 diff = _transform.position - viewTarget;
			float magnitude = diff.magnitude;
			// Here the camera keeps its current bearing from the view target, is rescaled to
			// targetDistance, and has its height set to a fraction of that distance above the
			// target; at distance 2 and height 0.1 it sits 0.2 above.
			Vector3 newTargetPosition = viewTarget + (targetDistance / magnitude) * diff;
			newTargetPosition = new Vector3(newTargetPosition.x, viewTarget.y + height * targetDistance, newTargetPosition.z);
			_transform.position = Vector3.Lerp(_transform.position, newTargetPosition, Time.deltaTime * zoomOutSpeed);
		}
		
		Quaternion lookRotation = Quaternion.LookRotation(viewTarget - _transform.position);
		_transform.rotation = Quaternion.Slerp(_transform.rotation, lookRotation, Time.deltaTime * rotationSpeed);
	}
	
	void HitShake()
	{
		// The offset is random within a sphere of radius intensity times kPositionShake hundredths
		// of a unit, and it is applied to the child camera only.
		cameraTransform.localPosition = Random.insideUnitSphere * hitShakeIntensity * kPositionShake * 0.01f;
		// Intensity falls linearly and clamps at zero; at the default decay of 2 per second a 1.2
		// shake fades in 0.6 seconds.
		hitShakeIntensity = Mathf.Max(0, hitShakeIntensity - kShakeDecay * Time.deltaTime);
	}
}
