// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    /// <summary>The machine as the game sees it; vibration only on Android.</summary>
    public static class SystemInfo
    {
        public static bool supportsVibration => Application.platform == RuntimePlatform.Android;
        public static bool supportsAccelerometer => Application.platform == RuntimePlatform.Android;
        public static bool supportsGyroscope => false;
        public static bool supportsLocationService => false;
        public static DeviceType deviceType => Application.platform == RuntimePlatform.Android ? DeviceType.Handheld : DeviceType.Desktop;
        public static string deviceModel => "Stand-in";
        public static string deviceName => System.Environment.MachineName;
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static int processorCount => System.Environment.ProcessorCount;
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 512;
        public static string graphicsDeviceName => "None";
        public static int graphicsShaderLevel => 30;
    }

    public static class Handheld
    {
        public static void Vibrate() { EngineHost.Log("Handheld.Vibrate: the device vibrates"); }
    }
}
