// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Font : Object
    {
        public Material material;
    }

    /// <summary>3D text as plain state.</summary>
    public class TextMesh : Component
    {
        public string text = "Hello World";
        public float characterSize = 1f;
        public int fontSize;
        public FontStyle fontStyle;
        public Color color = Color.white;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public TextAlignment alignment = TextAlignment.Left;
        public float lineSpacing = 1f, offsetZ, tabSize = 4f;
        public bool richText = true;
        public Font font;
    }
}
