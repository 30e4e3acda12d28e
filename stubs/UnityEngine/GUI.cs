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
            Vector3 mouse = Input.mousePosition;
            return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
        }

        /// <summary>No keyboard here: returns the text as given.</summary>
        public static string TextField(Rect position, string text)
        {
            EngineHost.guiTexts.Add(text);
            return text;
        }

        public static void Label(Rect position, string text) { EngineHost.guiTexts.Add(text); }

        internal static void BeginFrame()
        {
            color = Color.white;
            EngineHost.guiTexts.Clear();
        }
    }
}
