// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Legacy particles as counts: Emit adds particles, ClearParticles removes them; nothing moves.</summary>
    public class ParticleEmitter : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool emit = true;
        public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
        public float emitterVelocityScale = 0.05f, angularVelocity, rndAngularVelocity;
        public Vector3 worldVelocity, localVelocity, rndVelocity;
        public bool useWorldSpace = true, rndRotation;
        public int particleCount { get; private set; }

        public void Emit() { particleCount += (int)Random.Range(minEmission, maxEmission); }
        public void Emit(int count) { particleCount += System.Math.Max(0, count); }
        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { particleCount++; }
        public void ClearParticles() { particleCount = 0; }
    }

    public class EllipsoidParticleEmitter : ParticleEmitter
    {
        public Vector3 ellipsoid = Vector3.one;
        public float minEmitterRange;
    }

    public class ParticleAnimator : Component
    {
        public bool doesAnimateColor = true, autodestruct;
        public Vector3 worldRotationAxis, localRotationAxis, rndForce, force;
        public float sizeGrow, damping = 1f;
        public Color[] colorAnimation = new Color[5];
    }

    public class ParticleRenderer : Renderer
    {
        public float lengthScale = 2f, velocityScale, cameraVelocityScale, maxParticleSize = 0.25f;
    }
}
