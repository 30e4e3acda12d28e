// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>The machine as the game sees it; vibration only on Android.</summary>
    public static class SystemInfo
    {
        public static bool supportsVibration => Application.platform == RuntimePlatform.Android;
    }

    public static class Handheld
    {
        public static void Vibrate() { EngineHost.Log("Handheld.Vibrate: the device vibrates"); }
    }
}
