/*
 * Adds hinge limits, the spring and their enable flags to the base joint snapshot, read from a
 * live HingeJoint and written onto a newly added one.
 */
using UnityEngine;

/// <summary>
/// Stores information about a HingeJoint.
/// </summary>
public class HingeJointData : JointData
{
	private bool useLimits;
	private JointLimits limits;
	private bool useSpring;
	private JointSpring spring;
	
	protected override Joint CreateJoint(GameObject gameObject)
	{
		return gameObject.AddComponent<HingeJoint>();
	}
	
	protected override void RestoreData(Joint joint)
	{
		base.RestoreData(joint);
		
		HingeJoint hingeJoint = joint as HingeJoint;
		// Flags and values are written back together, so the restored hinge enforces the same
		// limits and spring as the saved one.
		hingeJoint.useLimits = useLimits;
		hingeJoint.limits = limits;
		hingeJoint.useSpring = useSpring;
		hingeJoint.spring = spring;
	}
	
	public override void Save (Joint joint)
	{
		base.Save(joint);
		
		HingeJoint hingeJoint = joint as HingeJoint;
		useLimits = hingeJoint.useLimits;
		limits = hingeJoint.limits;
		useSpring = hingeJoint.useSpring;
		spring = hingeJoint.spring;
	}
}
