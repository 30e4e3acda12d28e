using UnityEngine;

/// <summary>
/// Contains information about a joint.
/// </summary>
public abstract class JointData
{
	/// <summary>
	/// Keeps the connected body's GameObject, not its Rigidbody. RestoreData looks the rigidbody up
	/// again at restore time.
	/// </summary>
	GameObject connectedBody;
	Vector3 axis;
	Vector3 anchor;

	protected abstract Joint CreateJoint(GameObject gameObject);
	
	/// <summary>
	/// Add this joint by adding the component and restoring the data.
	/// </summary>
	public Joint Restore(GameObject gameObject)
	{
		// Subclasses choose the component type in CreateJoint. The data is applied only after the
		// component exists.
		Joint joint = CreateJoint(gameObject);
		RestoreData(joint);

		return joint;
	}

	protected virtual void RestoreData(Joint joint)
	{
		joint.connectedBody = connectedBody.rigidbody;
		joint.axis = axis;
		joint.anchor = anchor;
	}

	/// <summary>
	/// Retrieves data from the Joint.
	/// </summary>
	public virtual void Save(Joint joint)
	{
		// The joint must have a connected body, since a null connectedBody throws here.
		connectedBody = joint.connectedBody.gameObject;
		axis = joint.axis;
		anchor = joint.anchor;
	}
}
