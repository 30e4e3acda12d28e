// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft }

    /// <summary>3D text as plain state.</summary>
    public class TextMesh : Component
    {
        public string text = "Hello World";
        public float characterSize = 1f;
        public Color color = Color.white;
    }
}
