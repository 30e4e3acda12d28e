/*
 * Parametric line origin + t*direction, with t any real, tested against a cone, plane or sphere.
 * Each Intersect overwrites the shared intersections array, numIntersections and intersectionType,
 * and returns whether the type is not empty, so results must be read before the next test on the
 * same Line. For IT_RAY results, slot 0 holds a point and slot 1 holds the direction, not a second
 * point.
 */
using UnityEngine;

public class Line
{
	private const float ZERO_TOLERANCE = 0.00001f;
	public Vector3 origin;
	public Vector3 direction;

	/// <summary>
	/// At most two slots are written by the tests here.
	/// </summary>
	public Vector3[] intersections = new Vector3[3];
	public int numIntersections;
	
	public EIntersectionType intersectionType;

	public enum EIntersectionType
	{
		IT_EMPTY, //no intersection
		IT_SEGMENT, //measurable length
		IT_RAY, //infinite length
		IT_POINT //collides with only one point
	}

	public Line (Vector3 _origin, Vector3 _direction)
	{
		origin = _origin;
		direction = _direction;
		numIntersections = 0;
	}

	/// <summary>
	/// Intersects with the plane through point whose normal is the line direction; the hit is the
	/// foot of the perpendicular. For example, origin (0,0,0), direction (1,0,0) and point (3,4,0)
	/// give t = 3 and return (3,0,0). A near-zero direction returns origin.
	/// </summary>
	public Vector3 ClosestPointTo (Vector3 point)
	{
		//to find the closest point we project the point onto this line
		if (Intersect (new Plane (point, direction)) && numIntersections == 1)
			return intersections [0];

		return origin;
	}

	public bool Intersect (Cone cone)
	{
		// Points X on the cone satisfy (axis·(X−vertex))² = cos²·|X−vertex|². Substituting X =
		// origin + t·direction gives c2·t² + 2·c1·t + c0 = 0, with c1 stored as half the linear
		// term. Because c2 uses cos² without |direction|², direction and axis are taken as unit
		// length.
		float axisDotDir = Vector3.Dot(cone.axis, direction);
		float cosAngleSqr = cone.cosAngle * cone.cosAngle;
		
		//compute quadratic equation coefficients
		Vector3 diff = origin - cone.vertex;
		float axisDotDiff = Vector3.Dot(cone.axis,diff);
		float dirDotDiff = Vector3.Dot(direction,diff);
		float diffDot = Vector3.Dot(diff,diff);
		
		float c2 = axisDotDir * axisDotDir - cosAngleSqr;
		float c1 = axisDotDir * axisDotDiff - cosAngleSqr * dirDotDiff;
		float c0 = axisDotDiff * axisDotDiff - cosAngleSqr * diffDot;
		
		//solve quadratic equation
		if ( Mathf.Abs(c2) >= ZERO_TOLERANCE )
		{
			//equation c2*r^2+c1*r+c0=0 is quadratic
			float discr = c1*c1 - c0*c2;
			if ( discr < 0.0f )
			{
				//The line is outside the cone
				intersectionType = EIntersectionType.IT_EMPTY;
				numIntersections = 0;
			}
			else if ( discr > ZERO_TOLERANCE )
			{
				//line intersects cone in two distinct points
				float root = Mathf.Sqrt(discr), inv = 1.0f/c2;
				numIntersections = 0;
				
				float t = (-c1-root)*inv;
				intersections[numIntersections] = origin + t*direction;
				diff = intersections[numIntersections]-cone.vertex;
				float test = Vector3.Dot(diff, cone.axis);
				// The equation also matches the mirrored cone behind the vertex. Only points with
				// a positive projection on the axis count. A rejected first root's slot is
				// overwritten by the second root.
				if ( test > 0.0f )
					++numIntersections;

				t = (-c1+root)*inv;
				intersections[numIntersections] = origin + t*direction;
				diff = intersections[numIntersections]-cone.vertex;
				test = Vector3.Dot(diff,cone.axis);
				if ( test > 0.0f )
					++numIntersections;
			
				if ( numIntersections == 2 )
					intersectionType = EIntersectionType.IT_SEGMENT;
				else if ( numIntersections == 1 )
				{
					intersectionType = EIntersectionType.IT_RAY;
					// A single valid hit means the line stays inside from that point on. The
					// direction goes into slot 1, so the count becomes 2.
					intersections[numIntersections++] = direction;
				}
				else
					intersectionType = EIntersectionType.IT_EMPTY;
			}
			else
			{
				//only one intersection point but it might be on the hypercone origin
				intersections[0] = origin - c1/c2*direction;
				diff = intersections[0]-cone.vertex;
				if ( Vector3.Dot(diff,cone.axis) > 0.0f )
				{
					intersectionType = EIntersectionType.IT_POINT;
					numIntersections = 1;
				}
				else
				{
					intersectionType = EIntersectionType.IT_EMPTY;
					numIntersections = 0;
				}
			}
		}
		else if ( Mathf.Abs(c1) >= ZERO_TOLERANCE )
		{
			//equation c1*r+c0 = 0 is linear
			intersections[0] = origin - 0.5f*c0/c1*direction;
			diff = intersections[0]-cone.vertex;
			float test = Vector3.Dot(diff,cone.axis);
			if ( test > 0.0f )
			{
				intersectionType = EIntersectionType.IT_RAY;
				numIntersections = 2;
				intersections[1] = direction;
			}
			else
			{
				intersectionType = EIntersectionType.IT_EMPTY;
				numIntersections = 0;
			}
		}
		else if ( Mathf.Abs(c0) >= ZERO_TOLERANCE )
		{
			// quadratic coefficient is zero
			intersectionType = EIntersectionType.IT_EMPTY;
			numIntersections = 0;
		}
		else
		{
			// misshapen quadratic
			intersectionType = EIntersectionType.IT_RAY;
			numIntersections = 2;
			intersections[0] = cone.vertex;
			intersections[1] = direction;
		}	
		return (intersectionType != EIntersectionType.IT_EMPTY);
	}

	public bool Intersect(Plane plane)
	{
		// Solves normal·(origin + t·direction − point) = 0, giving t = normal·(point −
		// origin)/(normal·direction). A denominator under the tolerance means the line is parallel
		// to the plane and counts as empty.
		float denom = Vector3.Dot (plane.normal, direction);
		if (Mathf.Abs(denom) >= ZERO_TOLERANCE)
		{
			numIntersections = 1;
			intersectionType = EIntersectionType.IT_POINT;
			intersections [0] = LinePoint (Vector3.Dot (plane.normal, plane.point - origin) / denom);
		}
		else
		{
			numIntersections = 0;
			intersectionType = EIntersectionType.IT_EMPTY;
			Debug.Log ("no intersection with plane, line direction: " + direction + " plane normal: " + plane.normal);
		}
		return (intersectionType != EIntersectionType.IT_EMPTY);
	}

	public bool Intersect(Sphere sphere)
	{
		// Builds a·t² + b·t + c = 0, where c expands |origin − center|² − radius². For origin
		// (0,0,−5), direction (0,0,1) and a unit sphere at the origin: a = 1, b = −10, c = 24,
		// disc = 4. Slot 0 gets t = 6 at (0,0,1) and slot 1 gets t = 4 at (0,0,−1), so slot 0 is
		// the larger t when a > 0.
		float a = square (direction.x) + square (direction.y) + square (direction.z);
		float b = 2 * Vector3.Dot (direction, origin - sphere.center);
		float c = square(sphere.center.x) + square(sphere.center.y) + square(sphere.center.z) + square(origin.x) + square(origin.y) + square(origin.z) - 2 * Vector3.Dot(origin, sphere.center) - square(sphere.radius);
		float disc = b*b - 4 * a*c;
		if (disc < 0)
		{
			numIntersections = 0;
			intersectionType = EIntersectionType.IT_EMPTY;
		}
		else if (disc == 0)
		{
			numIntersections = 1;
			intersectionType = EIntersectionType.IT_POINT;
			intersections [0] = LinePoint (-b / (2*a));
		}
		else if (disc > 0)
		{
			numIntersections = 2;
			intersectionType = EIntersectionType.IT_SEGMENT;
			float sq = Mathf.Sqrt (square (b) - 4 * a*c);
			intersections [0] = LinePoint ((-b + sq) / (2*a));
			intersections [1] = LinePoint ((-b - sq) / (2*a));
		}
		return (intersectionType != EIntersectionType.IT_EMPTY);
	}

	public Vector3 LinePoint(float t)
	{
		// t = 0 returns origin and t = 1 returns origin + direction.
		return origin + t * direction;
	}

	private float square(float x)
	{
		return x * x;
	}
}
