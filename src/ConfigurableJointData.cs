/*
 * Extends the joint snapshot with a ConfigurableJoint's secondary axis, its linear and angular
 * motion modes, its angular limits and its angular drives. Save copies these from a live joint
 * after the base class stores the connected body, axis and anchor. The base Restore adds a fresh
 * ConfigurableJoint through CreateJoint, and RestoreData then writes the same fields back onto it.
 */
using UnityEngine;

/// <summary>
/// Stores information about a ConfigurableJoint.
/// </summary>
public class ConfigurableJointData : JointData
{
	private Vector3 secondaryAxis;
	private ConfigurableJointMotion xMotion, yMotion, zMotion;
	private ConfigurableJointMotion angularXMotion, angularYMotion, angularZMotion;
	private SoftJointLimit lowAngularXLimit, highAngularXLimit, angularYLimit, angularZLimit;
	private JointDrive angularXDrive, angularYZDrive;

	protected override Joint CreateJoint(GameObject gameObject)
	{
		return gameObject.AddComponent<ConfigurableJoint>();
	}
	
	protected override void RestoreData(Joint joint)
	{
		base.RestoreData(joint);

		// Because of the as cast, the joint passed in must be a ConfigurableJoint, which is what
		// CreateJoint adds; any other type yields null here.
		ConfigurableJoint configurableJoint = joint as ConfigurableJoint;
		configurableJoint.secondaryAxis = secondaryAxis;
		configurableJoint.xMotion = xMotion;
		configurableJoint.yMotion = yMotion;
		configurableJoint.zMotion = zMotion;
		configurableJoint.angularXMotion = angularXMotion;
		configurableJoint.angularYMotion = angularYMotion;
		configurableJoint.angularZMotion = angularZMotion;
		configurableJoint.lowAngularXLimit = lowAngularXLimit;
		configurableJoint.highAngularXLimit = highAngularXLimit;
		configurableJoint.angularYLimit = angularYLimit;
		configurableJoint.angularZLimit = angularZLimit;
		configurableJoint.angularXDrive = angularXDrive;
		configurableJoint.angularYZDrive = angularYZDrive;
	}

	public override void Save(Joint joint)
	{
		base.Save(joint);

		// The fields copied here must stay in step with the ones written in RestoreData, or a
		// restored joint silently loses those settings.
		ConfigurableJoint configurableJoint = joint as ConfigurableJoint;
		secondaryAxis = configurableJoint.secondaryAxis;
		xMotion = configurableJoint.xMotion;
		yMotion = configurableJoint.yMotion;
		zMotion = configurableJoint.zMotion;
		angularXMotion = configurableJoint.angularXMotion;
		angularYMotion = configurableJoint.angularYMotion;
		angularZMotion = configurableJoint.angularZMotion;
		lowAngularXLimit = configurableJoint.lowAngularXLimit;
		highAngularXLimit = configurableJoint.highAngularXLimit;
		angularYLimit = configurableJoint.angularYLimit;
		angularZLimit = configurableJoint.angularZLimit;
		angularXDrive = configurableJoint.angularXDrive;
		angularYZDrive = configurableJoint.angularYZDrive;
	}
}
