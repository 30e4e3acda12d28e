using UnityEngine;

//A cone class to detect a vector within that cone
//The cone is located at vertex, points towards axis, and has a width of angle radians.

public class Cone {
	public Vector3 vertex, axis;
	public float angle;
	public float cosAngle;
	
	public Cone(Vector3 _vertex, Vector3 _axis, float _angle) {
		vertex = _vertex;
		axis = _axis;
		angle = _angle;
		// Cached so a test can compare a dot product of unit vectors with cosAngle without calling
		// acos.
		cosAngle = Mathf.Cos(angle);
	}
	
}
