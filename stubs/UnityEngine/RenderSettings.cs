// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum FogMode { ExponentialSquared = 3 }

    /// <summary>Scene render settings as plain state. A layout may add it as a component to set the values
    /// (e.g. "RenderSettings : RenderSettings(fogValue=true, fogDensityValue=0.02)"); the statics are shared.</summary>
    public class RenderSettings : Component
    {
        public static bool fog;
        public static float fogDensity = 0.01f;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogStartDistance = 0f, fogEndDistance = 300f;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static float haloStrength = 0.5f, flareStrength = 1f;
        public static Material skybox;

        // Instance setters for layouts (which set instance members).
        public bool fogValue { get { return fog; } set { fog = value; } }
        public float fogDensityValue { get { return fogDensity; } set { fogDensity = value; } }

        internal static void ResetState()
        {
            fog = false; fogDensity = 0.01f; fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); fogMode = FogMode.ExponentialSquared;
            fogStartDistance = 0f; fogEndDistance = 300f; ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            haloStrength = 0.5f; flareStrength = 1f; skybox = null;
        }
    }
}
