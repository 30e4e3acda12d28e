// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Input as the host set it; each frame sees the state taken at its start.</summary>
    public static class Input
    {
        // Set by the host at any time
        static Vector3 hostMouse;
        static readonly bool[] hostButtons = new bool[3];
        static readonly List<KeyCode> hostKeys = new List<KeyCode>();
        static readonly Dictionary<int, Touch> hostTouches = new Dictionary<int, Touch>();
        static Vector3 hostAcceleration = new Vector3(0, 0, -1);
        static string hostInputString = "";

        // Seen by this frame
        static Vector3 mouse, previousMouse;
        static readonly bool[] buttons = new bool[3], previousButtons = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), previousKeys = new HashSet<KeyCode>();
        static readonly List<Touch> frameTouches = new List<Touch>();
        static string frameInputString = "";

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttons[button] && !previousButtons[button]; }
        public static bool GetMouseButtonUp(int button) { return !buttons[button] && previousButtons[button]; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        /// <summary>"Mouse X"/"Mouse Y": the mouse movement since the last frame * 0.1; other axes are 0 (no joystick or keyboard axes here).</summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse X") return (mouse.x - previousMouse.x) * 0.1f;
            if (axisName == "Mouse Y") return (mouse.y - previousMouse.y) * 0.1f;
            // An axis name that is not set up gives 0 here, unlike Unity, which throws an
            // ArgumentException for it.
            return 0f;
        }

        public static int touchCount { get { return frameTouches.Count; } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }

        public static Vector3 acceleration { get { return hostAcceleration; } }

        /// <summary>The characters typed in this frame; a Backspace press gives '\b'.</summary>
        public static string inputString { get { return frameInputString; } }

        // Host side (EngineHost)

        internal static void SetMousePosition(float x, float y) { hostMouse = new Vector3(x, y, 0); }
        internal static void SetMouseButton(int button, bool down) { hostButtons[button] = down; }
        internal static void PressKey(KeyCode key) { hostKeys.Add(key); if (key == KeyCode.Backspace) hostInputString += "\b"; }
        internal static void TypeText(string text) { hostInputString += text; }
        internal static void SetAcceleration(Vector3 a) { hostAcceleration = a; }

        internal static void SetTouch(int fingerId, TouchPhase phase, float x, float y)
        {
            // The tap count is fixed at 1 in this stub, unlike Unity, which counts quick
            // successive taps of a finger.
            hostTouches[fingerId] = new Touch { fingerId = fingerId, phase = phase, position = new Vector2(x, y), tapCount = 1 };
        }

        internal static void BeginFrame()
        {
            previousMouse = mouse;
            mouse = hostMouse;
            for (int i = 0; i < buttons.Length; i++)
            {
                previousButtons[i] = buttons[i];
                buttons[i] = hostButtons[i];
            }
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
            keys.Clear();
            keys.UnionWith(hostKeys);
            hostKeys.Clear();
            frameInputString = hostInputString;
            hostInputString = "";

            // Touches of the last frame age: ended ones go, new or moved ones stand still.
            frameTouches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < frameTouches.Count; i++)
            {
                Touch t = frameTouches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                frameTouches[i] = t;
            }
            foreach (Touch set in hostTouches.Values)
            {
                Touch t = set;
                int index = frameTouches.FindIndex(old => old.fingerId == t.fingerId);
                if (index >= 0)
                {
                    t.deltaPosition = t.position - frameTouches[index].position;
                    frameTouches[index] = t;
                }
                else frameTouches.Add(t);
            }
            hostTouches.Clear();
        }

        internal static void Reset()
        {
            hostMouse = mouse = previousMouse = Vector3.zero;
            for (int i = 0; i < buttons.Length; i++) hostButtons[i] = buttons[i] = previousButtons[i] = false;
            hostKeys.Clear();
            keys.Clear();
            previousKeys.Clear();
            hostTouches.Clear();
            frameTouches.Clear();
            hostAcceleration = new Vector3(0, 0, -1);
            hostInputString = frameInputString = "";
            GUI.keyboardField = null;
        }
    }

    /// <summary>A finger on the screen (screen coordinates from the bottom left).</summary>
    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
        public int tapCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
