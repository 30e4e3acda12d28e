/*
 * Turns the light about Y by three times the camera pivot's swing from 180 degrees; a pivot at 170
 * puts the light at 150.
 */
using UnityEngine;

public class MenuLight : MonoBehaviour {


    private Transform transform;
    private Transform cameraPivotTransform;

    void Awake () {
        transform = base.transform;
        cameraPivotTransform = transform.parent.Find("CameraPivot");
	}
	
	void Update () {
        var angles = cameraPivotTransform.localEulerAngles;
        var angleDiff = 180 - angles.y;
        transform.localRotation = Quaternion.Euler( 0, 180 - 3 * angleDiff, 0);
	}
}
