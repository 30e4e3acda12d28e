// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum JointDriveMode { Position = 1 }
    public enum ConfigurableJointMotion { Locked = 0, Limited = 1 }

    public struct JointSpring { public float spring, damper; }
    public struct JointLimits { public float min, max; }
    public struct SoftJointLimit { public float limit; }
    public struct JointDrive { public JointDriveMode mode; public float positionSpring; }

    /// <summary>Joints hold their settings; nothing is simulated.</summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 axis = Vector3.right;
        public Vector3 anchor;
    }

    public class FixedJoint : Joint { }

    public class HingeJoint : Joint
    {
        public bool useLimits, useSpring;
        public JointLimits limits;
        public JointSpring spring;
        /// <summary>
        /// This is always 0 in this stub, unlike Unity, which gives the hinge's current angle in
        /// degrees.
        /// </summary>
        public float angle => 0f;
    }

    public class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis = Vector3.up;
        public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
        public SoftJointLimit lowAngularXLimit, highAngularXLimit, angularYLimit, angularZLimit;
        public JointDrive angularXDrive, angularYZDrive;
    }
}
