// Minimum and Maximum values can be used to constrain the possible rotation

using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLookiPhone : MonoBehaviour
{
	/// <summary>
	/// MouseXAndY applies yaw and pitch, and MouseX applies only yaw; CustomUpdate treats any other
	/// value as MouseY and applies only pitch.
	/// </summary>
	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }	
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	
	public float minimumX = -360F;
	public float maximumX = 360F;
	
	public float minimumY = -60F;
	public float maximumY = 60F;
	public bool yLimitIsAbsolute;
	
	float rotationX = 0F;
	float rotationY = 0F;
	
	float inputX;
	float inputY;
	
	Quaternion originalRotation;

	/// <summary>
	/// Input is scaled by 0.1 and kept until the next call, so every CustomUpdate adds it again:
	/// with sensitivity 15, an input x of 2 adds 2 × 0.1 × 15 = 3 degrees of yaw per call.
	/// </summary>
	public void SetInput(Vector2 input) {
		inputX = input.x * 0.1f;
		inputY = input.y * 0.1f;
	}
	
	public void CustomUpdate ()
	{
		if (axes == RotationAxes.MouseXAndY)
		{
			rotationX += inputX * sensitivityX;
			rotationY += inputY * sensitivityY;
			
			rotationX = ClampAngle (rotationX, minimumX, maximumX);
			// Pitch goes through MiscUtilities.NormalizeDegAngle before clamping, while yaw only
			// gets the single-turn wrap inside ClampAngle.
			rotationY = ClampAngle (MiscUtilities.NormalizeDegAngle(rotationY), minimumY, maximumY);
			
			Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
			Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
			
			// Yaw is composed before pitch, so the pitch turns about the already-yawed left axis,
			// on top of the base pose captured by Reset.
			transform.localRotation = originalRotation * xQuaternion * yQuaternion;
		}
		else if (axes == RotationAxes.MouseX)
		{
			rotationX += inputX * sensitivityX;
			rotationX = ClampAngle (rotationX, minimumX, maximumX);

			Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
			transform.localRotation = originalRotation * xQuaternion;
		}
		else
		{
			rotationY += inputY * sensitivityY;
			rotationY = ClampAngle(MiscUtilities.NormalizeDegAngle(rotationY), minimumY, maximumY);
			
			Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
			transform.localRotation = originalRotation * yQuaternion;
		}
	}
	
	/// <summary>
	/// The base pose is captured once here and is only recaptured when Reset runs again.
	/// </summary>
	void Start ()
	{
		Reset();
	}
		
	/// <summary>
	/// Wraps by at most one full turn and then clamps: -370 becomes -10, but -800 only becomes -440
	/// and is then clamped to min.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp (angle, min, max);
	}
	
	/// <summary>
	/// Yaw always restarts at zero. With yLimitIsAbsolute, the current pitch moves into rotationY
	/// and is stripped from the base rotation, so the Y limits bound the pitch itself rather than
	/// pitch relative to the starting pose.
	/// </summary>
	public void Reset() {
		rotationX = 0f;
		
		if (yLimitIsAbsolute) {
			// compute rotationY and originalRotation a bit differently
			Vector3 localEuler = transform.localRotation.eulerAngles;
			rotationY = -localEuler.x;				// start from wherever it's looking right now
			originalRotation = Quaternion.Euler(0f, localEuler.y, localEuler.z);
		}
		else {
			rotationY = 0f;
			originalRotation = transform.localRotation;
		}
	}
}
