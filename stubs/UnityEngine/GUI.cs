// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Immediate-mode GUI, called from OnGUI. Nothing is drawn; the texts are listed in EngineHost.guiTexts.
    /// GUI rects count from the top left of the screen.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>True when mouse button 0 went down inside the rect in this frame.</summary>
        public static bool Button(Rect position, string text)
        {
            EngineHost.guiTexts.Add(text);
            EngineHost.guiRects[text] = position;
            Vector3 mouse = Input.mousePosition;
            return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
        }

        /// <summary>A mouse press in the field gives it the keyboard; while it has it, the text typed in this frame
        /// (Input.inputString, '\b' deleting the last character) edits the text it returns.</summary>
        public static string TextField(Rect position, string text)
        {
            Vector3 mouse = Input.mousePosition;
            if (Input.GetMouseButtonDown(0) && position.Contains(new Vector2(mouse.x, Screen.height - mouse.y))) keyboardField = position;
            if (keyboardField == position)
                foreach (char c in Input.inputString)
                    text = c == '\b' ? (text.Length > 0 ? text.Substring(0, text.Length - 1) : text) : c == '\n' || c == '\r' ? text : text + c;
            EngineHost.guiTexts.Add(text);
            EngineHost.guiRects[text] = position;
            return text;
        }

        /// <summary>The rect of the text field that has the keyboard.</summary>
        internal static Rect? keyboardField;

        public static void Label(Rect position, string text) { EngineHost.guiTexts.Add(text); }

        internal static void BeginFrame()
        {
            color = Color.white;
            EngineHost.guiTexts.Clear();
            EngineHost.guiRects.Clear();
        }
    }
}
