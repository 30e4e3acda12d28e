/*
 * Sphere stored as a centre and radius, used by Line.Intersect(Sphere).
 */
using UnityEngine;

public class Sphere 
{
	public Vector3 center;
	public float radius;

	public Sphere (Vector3 _center, float _radius)
	{
		center = _center;
		radius = _radius;
	}
}
