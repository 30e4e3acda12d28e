/*
 * Plane stored as one point on it plus a normal, used by Line.Intersect(Plane).
 */
using UnityEngine;

public class Plane
{
	public Vector3 point;
	public Vector3 normal;

	public Plane (Vector3 _point, Vector3 _normal)
	{
		point = _point;
		normal = _normal;
	}

}
