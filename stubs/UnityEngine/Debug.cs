// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>The engine's console: every line goes to EngineHost.Log.</summary>
    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { EngineHost.Log(Text(message)); }
        public static void LogWarning(object message) { EngineHost.Log("Warning: " + Text(message)); }
        public static void LogError(object message) { EngineHost.Log("Error: " + Text(message)); }
    }
}
