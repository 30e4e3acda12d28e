// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Legacy particles as counts: Emit adds particles, ClearParticles removes them; nothing moves.</summary>
    public class ParticleEmitter : Component
    {
        public float minEmission = 50f, maxEmission = 50f;
        public int particleCount { get; private set; }

        public void Emit() { particleCount += (int)Random.Range(minEmission, maxEmission); }
        public void ClearParticles() { particleCount = 0; }
    }
}
