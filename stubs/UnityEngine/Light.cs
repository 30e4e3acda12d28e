// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f;
        public LightShadows shadows;
        public int cullingMask = -1;
    }

    /// <summary>Wind settings as plain state.</summary>
    public class WindZone : Component
    {
        public float radius = 20f, windMain = 1f, windTurbulence = 1f, windPulseMagnitude = 0.5f, windPulseFrequency = 0.01f;
    }
}
