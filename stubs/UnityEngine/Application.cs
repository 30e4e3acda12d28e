// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Platform flags set by the host, level loading, and the calls to the outside world, which are only logged.</summary>
    public static class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.WindowsPlayer;
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.WindowsWebPlayer || platform == RuntimePlatform.OSXWebPlayer; } }
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static string persistentDataPath { get; internal set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityEngineStandIn");
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";

        /// <summary>The level is loaded at the end of this frame; the operation is done from then on.</summary>
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevelAtEndOfFrame(name); }

        public static void OpenURL(string url) { EngineHost.Log("Application.OpenURL: " + url); }

        public static void ExternalCall(string functionName, params object[] args)
        {
            EngineHost.Log("Application.ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
        }

        public static void ExternalEval(string script) { EngineHost.Log("Application.ExternalEval: " + script); }

        public static void Quit()
        {
            EngineHost.Log("Application.Quit");
            EngineHost.quitRequested = true;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        Android = 11,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown,
    }
}
