// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum JointDriveMode { None = 0, Position = 1, Velocity = 2, PositionAndVelocity = 3 }
    public enum ConfigurableJointMotion { Locked = 0, Limited = 1, Free = 2 }
    public enum RotationDriveMode { XYAndZ = 0, Slerp = 1 }
    public enum JointProjectionMode { None = 0, PositionAndRotation = 1, PositionOnly = 2 }

    public struct JointSpring { public float spring, damper, targetPosition; }
    public struct JointMotor { public float targetVelocity, force; public bool freeSpin; }
    public struct JointLimits { public float min, max, minBounce, maxBounce; }
    public struct SoftJointLimit { public float limit, spring, damper, bounciness; }
    public struct JointDrive { public JointDriveMode mode; public float positionSpring, positionDamper, maximumForce; }

    /// <summary>Joints hold their settings; nothing is simulated.</summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 axis = Vector3.right;
        public Vector3 anchor;
        public float breakForce = Mathf.Infinity, breakTorque = Mathf.Infinity;
    }

    public class FixedJoint : Joint { }

    public class HingeJoint : Joint
    {
        public bool useLimits, useSpring, useMotor;
        public JointLimits limits;
        public JointSpring spring;
        public JointMotor motor;
        public float angle => 0f;
        public float velocity => 0f;
    }

    public class SpringJoint : Joint
    {
        public float spring = 2f, damper = 0.2f, minDistance, maxDistance;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis = Vector3.up;
        public SoftJointLimit lowTwistLimit, highTwistLimit, swing1Limit, swing2Limit;
    }

    public class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis = Vector3.up;
        public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
        public SoftJointLimit linearLimit, lowAngularXLimit, highAngularXLimit, angularYLimit, angularZLimit;
        public JointDrive xDrive, yDrive, zDrive, angularXDrive, angularYZDrive, slerpDrive;
        public Vector3 targetPosition, targetVelocity, targetAngularVelocity;
        public Quaternion targetRotation = Quaternion.identity;
        public RotationDriveMode rotationDriveMode;
        public JointProjectionMode projectionMode;
        public float projectionDistance = 0.1f, projectionAngle = 5f;
        public bool configuredInWorldSpace, swapBodies;
    }
}
