using UnityEngine;

/// <summary>
/// Stores information about a FixedJoint.
/// </summary>
public class FixedJointData : JointData
{
	/// <summary>
	/// Adds no fields. The connected body, axis and anchor are restored by JointData.
	/// </summary>
	protected override Joint CreateJoint(GameObject gameObject)
	{
		return gameObject.AddComponent<FixedJoint>();
	}
}
