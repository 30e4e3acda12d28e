/*
 * Computes aim directions and flight times for an arrow launched at a fixed speed under
 * ArrowControls.kGravity. ComputeVerticalShootAngleInRad finds the elevation,
 * ComputeDirectionForStaticTarget turns it into a unit direction, and flightTimeFromTo derives
 * horizontal travel time from that direction. For moving targets, PredictTargetPos estimates
 * velocity from two samples and iterates flight time to a lead point; the wind variant then yaws
 * the resulting aim. An unreachable target is reported as angle 1000, then as a zero direction and
 * a zero flight time.
 */
using UnityEngine;

public class Ballistics
{
	public static float ComputeVerticalShootAngleInRad(Vector3 shooter, Vector3 target, float initialSpeed)
	{
		Vector3 shooterToTarget = target-shooter;
		Vector3 distVecHorizontal = MiscUtilities.GetHorizontalComponent(shooterToTarget);
		float distHorizontal = distVecHorizontal.magnitude;
		float distVertical = target.y - shooter.y;
	    	// http://en.wikipedia.org/wiki/Trajectory_of_a_projectile#Angle_required_to_hit_coordinate_.28x.2Cy.29
		float v = initialSpeed;
		float g = ArrowControls.kGravity;
		// This is the discriminant of the standard fixed-speed elevation formula; it is negative
		// when the speed cannot reach the point.
		float underSquareRoot=Mathf.Pow(v,4) - g * (g * distHorizontal*distHorizontal + 2f * distVertical * v*v);

		if (underSquareRoot < 0.0f)
		{
			// 1000 is a marker value, not an angle; ComputeDirectionForStaticTarget tests for it
			// exactly.
			return 1000;
		}
		else
		{
			float squareRoot = Mathf.Sqrt( underSquareRoot );
			float theta1 = Mathf.Atan((v*v + squareRoot)/(g*distHorizontal));
			float theta2 = Mathf.Atan((v*v - squareRoot)/(g*distHorizontal));
			
			// Of the two roots, the smaller angle (the flatter shot) is chosen; with v 10, g 10, a
			// horizontal distance of 5 and no height difference, the roots are about 75 and 15
			// degrees, and 15 is returned.
			float theta = Mathf.Abs(theta1) < Mathf.Abs(theta2) ? theta1 : theta2;
			return theta;
		}
	}

	public static float flightTimeFromTo(Vector3 ownPosition, Vector3 targetPosition, float releaseSpeed)
	{
		// Get the direction which leads to a hit first... then it get's easy :)
		Vector3 initialArrowDirection = ComputeDirectionForStaticTarget(ownPosition, targetPosition, releaseSpeed);
		
		if (initialArrowDirection == Vector3.zero)
		{ // no solution
			return 0.0f;
		}

		Vector3 horizontalInitialArrowDirection = MiscUtilities.GetHorizontalComponent(initialArrowDirection);
		
		float alpha = Vector3.Angle(initialArrowDirection, horizontalInitialArrowDirection );
		// Travel time is horizontal distance over horizontal speed; at 15 degrees and speed 10 the
		// horizontal speed is about 9.66, so 5 units takes about 0.52 seconds.
		float v = releaseSpeed * Mathf.Cos( Mathf.Deg2Rad * alpha );
		float travelTime = MiscUtilities.GetHorizontalComponent(targetPosition - ownPosition).magnitude/v;
		
		return travelTime;
	}

	public static Vector3 TargetPositionAtTime(float time, Vector3 currentTargetPosition, Vector3 targetVelocity )
	{
		return currentTargetPosition + targetVelocity*time;
	}
	
	public static Vector3 PredictTargetPos(Vector3 ownPosition, Vector3 currentTargetPosition, Vector3 previousTargetPosition,float releaseSpeed, float diffTime)
	{
		// Velocity is estimated from the displacement between the two samples divided by diffTime.
		Vector3 targetWorldVelocity = ((1.0f/diffTime) * (currentTargetPosition-previousTargetPosition));
		
		// http://forum.unity3d.com/viewtopic.php?p=927690#p927690
		// assume the flight time of our arrow to the target is the time the target drives until we made our hit...
		float flightTime = 0.0f;
		float driveTime = 0.0f;
		Vector3 newTargetPos;
		
		int iteration = 0;
		
		// Flight time and the target's travel time are refined alternately until they agree within
		// 0.00001 seconds or 100 passes have run; the last predicted position is returned either
		// way.
		do
		{  // we can simply get the unintersting value related to the fact that the arrow flies in the xz-plane...
			flightTime = flightTimeFromTo(ownPosition, TargetPositionAtTime(driveTime,currentTargetPosition,targetWorldVelocity), releaseSpeed);
			
			newTargetPos = TargetPositionAtTime(flightTime, currentTargetPosition,targetWorldVelocity);
			
			driveTime = flightTimeFromTo(ownPosition, newTargetPos, releaseSpeed);
			++iteration;
		} while ( Mathf.Abs(flightTime-driveTime) > 0.00001f && iteration< 100);

		return newTargetPos;
	}
	
	public static Vector3 ComputeDirectionForStaticTarget(Vector3 ownPosition, Vector3 targetPos, float releaseSpeed)
	{
		float alpha = ComputeVerticalShootAngleInRad(ownPosition,targetPos,releaseSpeed);
		
		if (alpha == 1000.0f)
		{ // no solution
			return Vector3.zero;
		}
		
		// Rotation axis perpendicular to the vector arrowToHorizontalTargetVec and the up vector of worldspace
		Vector3 arrowToHorizontalTargetVec = MiscUtilities.GetHorizontalComponent(targetPos - ownPosition);
		
		// Crossing the horizontal target vector with world up gives a horizontal axis at right
		// angles to it, so rotating about that axis by the elevation tilts the aim within the
		// vertical plane through the target.
		Vector3 rotationAxis = Vector3.Cross(arrowToHorizontalTargetVec, Vector3.up).normalized;
		
		return ( Quaternion.AngleAxis(Mathf.Rad2Deg * alpha, rotationAxis) * arrowToHorizontalTargetVec).normalized;
	}

	public static Vector3 ComputeDirectionForMovingTarget(Vector3 ownPosition, Vector3 currentTargetPosition, Vector3 previousTargetPosition,float releaseSpeed, float diffTime)
	{
		Vector3 predictedTargetPos = PredictTargetPos(ownPosition, currentTargetPosition, previousTargetPosition, releaseSpeed, diffTime );
		
		return ComputeDirectionForStaticTarget(ownPosition, predictedTargetPos, releaseSpeed );
	}

	private static float ComputeDuration(Vector3 ownPos, Vector3 targetPos,Vector3 direction, float releaseSpeed)
	{	
		Vector3 horzPos = MiscUtilities.GetHorizontalComponent(ownPos);
		Vector3 horzTargetPos = MiscUtilities.GetHorizontalComponent(targetPos);
		Vector3 horzDirection = MiscUtilities.GetHorizontalComponent(direction);
		
		// Dividing horizontal distance by the horizontal part of the launch velocity gives flight
		// time; for a unit direction that part equals the cosine of the elevation.
		return (horzTargetPos - horzPos).magnitude / (releaseSpeed * horzDirection.magnitude);
	}

	public static Vector3 ComputeDirectionForMovingTargetWithWind(Vector3 ownPosition, Vector3 currentTargetPosition, Vector3 previousTargetPosition,float releaseSpeed, float diffTime, Vector3 wind)
	{
		Vector3 predictedTargetPos = PredictTargetPos(ownPosition, currentTargetPosition, previousTargetPosition, releaseSpeed, diffTime );
	
		Vector3 arrowDirection = ComputeDirectionForStaticTarget(ownPosition, predictedTargetPos, releaseSpeed);
		
		if (arrowDirection == Vector3.zero)
		{ // no solution
			return Vector3.zero;
		}
		
		float duration = ComputeDuration(ownPosition, predictedTargetPos, arrowDirection, releaseSpeed);
		
		// The wind drift over the flight time is added to the aim vector, and only the horizontal
		// turn between the original and the drift-shifted aims is applied below, so the elevation
		// from the static solution is kept.
		Vector3 windOffset = duration * wind;
		
		Vector3 windCompensatedDirection = (predictedTargetPos-ownPosition) + windOffset;
		
		float angle = Mathf.Abs(Vector3.Angle(MiscUtilities.GetHorizontalComponent(predictedTargetPos-ownPosition), MiscUtilities.GetHorizontalComponent(windCompensatedDirection)));
		
		Vector3 cross = Vector3.Cross(predictedTargetPos-ownPosition, windCompensatedDirection);

		// The sign of the cross product's y decides the turn direction around Y, against the wind,
		// and the turn uses the angle between the two vectors seen from above.
		float signedAngle = (cross.y < 0.0f) ? angle : -angle;
		
		Quaternion offset = Quaternion.AngleAxis(signedAngle, Vector3.up);

		return offset * arrowDirection;
	}
}
