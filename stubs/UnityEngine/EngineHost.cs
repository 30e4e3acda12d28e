// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The engine's part, for the host program and the tests: set up, load a level, give input, step frames.</summary>
    public static class EngineHost
    {
        /// <summary>Every Debug.Log/LogWarning/LogError/print line and the notes of what the game asked of the outside world.</summary>
        public static Action<string> log = line => Console.Out.WriteLine(line);

        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested;

        /// <summary>The unscaled time of one frame.</summary>
        public static float frameTime = 1f / 60f;

        /// <summary>The texts of GUI.Label/Button/TextField drawn in the last frame's OnGUI.</summary>
        public static List<string> guiTexts = new List<string>();

        /// <summary>The rects of the last frame's GUI.Button/TextField by their text, for the host to find them.</summary>
        public static Dictionary<string, Rect> guiRects = new Dictionary<string, Rect>();

        public static void Log(string line) { log?.Invoke(line); }

        /// <summary>Destroys every object at once (DontDestroyOnLoad ones too), clears the stand-in's state, sets the
        /// Application flags and screen, and loads PlayerPrefs from &lt;persistentDataPath&gt;/PlayerPrefs.txt.</summary>
        public static void Reset(string persistentDataPath, RuntimePlatform platform = RuntimePlatform.WindowsPlayer,
                                 SystemLanguage language = SystemLanguage.English, int screenWidth = 1280, int screenHeight = 720)
        {
            Engine.Clear();
            Resources.ClearCache();
            Time.Reset();
            Input.Reset();
            StandInState.ResetRest();
            guiTexts.Clear();
            guiRects.Clear();
            Application.persistentDataPath = persistentDataPath;
            Application.platform = platform;
            Application.systemLanguage = language;
            Application.loadedLevelName = "";
            Application.targetFrameRate = -1;
            Screen.width = screenWidth;
            Screen.height = screenHeight;
            PlayerPrefs.Load();
            quitRequested = false;
        }

        /// <summary>Replaces the scene with Scenes/name.scene now, as Application.LoadLevel does.</summary>
        public static void LoadLevel(string name) { Engine.LoadLevel(name); }

        /// <summary>One frame of frameTime.</summary>
        public static void Step() { Engine.Step(frameTime); }

        /// <summary>Screen coordinates, counted from the bottom left.</summary>
        public static void SetMousePosition(float x, float y) { Input.SetMousePosition(x, y); }

        /// <summary>Stays so until changed; GetMouseButtonDown/Up come from the change between frames.</summary>
        public static void SetMouseButton(int button, bool down) { Input.SetMouseButton(button, down); }

        /// <summary>Held during the next frame only.</summary>
        public static void PressKey(KeyCode key) { Input.PressKey(key); }

        /// <summary>Seen in the next frame with that phase; afterwards Began/Moved become Stationary, Ended/Canceled go.</summary>
        public static void SetTouch(int fingerId, TouchPhase phase, float x, float y) { Input.SetTouch(fingerId, phase, x, y); }

        public static void SetAcceleration(Vector3 a) { Input.SetAcceleration(a); }

        /// <summary>Typed during the next frame (Input.inputString).</summary>
        public static void TypeText(string text) { Input.TypeText(text); }
    }
}
