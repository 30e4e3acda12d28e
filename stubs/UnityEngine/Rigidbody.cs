// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum ForceMode { Force = 0 }

    /// <summary>No dynamics: MovePosition/MoveRotation move the transform; velocities and forces are stored.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        public Vector3 centerOfMass;
        [System.NonSerialized] bool m_Sleeping;

        /// <summary>Sum of the forces added so far (world space; not part of the engine's API).</summary>
        public Vector3 addedForce { get; private set; }
        /// <summary>Sum of the torques added so far (world space; not part of the engine's API).</summary>
        public Vector3 addedTorque { get; private set; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public void MovePosition(Vector3 position) { transform.position = position; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { addedForce += force; m_Sleeping = false; }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { addedTorque += torque; m_Sleeping = false; }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
    }
}
