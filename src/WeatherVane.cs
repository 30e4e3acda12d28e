/*
 * Swings a rooster arrow toward 0 or 180 degrees, depending on the sign of the game's wind
 * strength, using a damped spring, and plays a sound as it passes 90 degrees. The cups spin at a
 * rate proportional to the wind's magnitude.
 */
using UnityEngine;

public class WeatherVane : MonoBehaviour {

	public float kForceFactor = 0.5f;
	public float kFrictionFactor = 1.5f;
	public float kCupSpeed = 1f;

	public Vector3 originalDirection { get; private set; }
	SoundSource turnSound;
	private Transform roosterArrowTransform;
	private Transform cupsTransform;

	private float angle = 0f;
	private float angleSpeed = 0f;

	void Awake () {
		roosterArrowTransform = transform.Find("RoosterArrow");
		originalDirection = roosterArrowTransform.right;
		cupsTransform = transform.Find("Cups");
		turnSound = roosterArrowTransform.GetComponent<SoundSource>();
	}

	void Update () {
		float force = Singletons.gameManager.windStrength;
		// Negative wind targets 0 degrees, and zero or positive wind targets 180. The pull is
		// (target − angle) × kForceFactor × |wind|, so at angle 0, wind 1 and the default factor,
		// the speed grows by 90 per second squared, less friction of speed × kFrictionFactor.
		float targetAngle = force < 0f ? 0 : 180;

		// add wind force
		float dragForce = (targetAngle - angle) * kForceFactor * Mathf.Abs(force);
		// add friction
		float frictionForce = angleSpeed * kFrictionFactor;
		// update speed
		angleSpeed += (dragForce - frictionForce) * Time.deltaTime;
		// decide if we are fully turned
		if ((angle - 90f) * (angle + angleSpeed * Time.deltaTime - 90f) < 0f) {
			// The product of the distances to 90 before and after this frame's step is negative
			// only when the step crosses 90, in either direction.
			turnSound.Play();
		}

		// update angle
		angle += angleSpeed * Time.deltaTime;
		// rotate the rooster
		roosterArrowTransform.localRotation = Quaternion.Euler(0f, angle, 0f);

		// rotate the cups
		cupsTransform.Rotate(Vector3.up, -Time.deltaTime * Mathf.Abs(force) * kCupSpeed, Space.Self);
	}
}
