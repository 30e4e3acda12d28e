// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Colour and texture state by property name ("_Color" is color, "_MainTex" mainTexture).</summary>
    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        internal Renderer instanceOwner;   // the renderer whose own copy this is
        public Shader shader;
        public int renderQueue = 2000;

        /// <summary>
        /// Unity's Material has no parameterless constructor; it is built from a shader or from
        /// another material. Here a new material gets a name, a null shader and empty property
        /// tables.
        /// </summary>
        public Material() { name = "New Material"; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        internal static Material CreateDefault() => new Material { name = "Default" };

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public Color GetColor(string propertyName) => m_Colors.TryGetValue(propertyName, out Color c) ? c : (propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f));
        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
        public Texture GetTexture(string propertyName) => m_Textures.TryGetValue(propertyName, out Texture t) ? t : null;
        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
        public Vector2 GetTextureOffset(string propertyName) => m_Offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
        public Vector2 GetTextureScale(string propertyName) => m_Scales.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.one;
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
    }

    public class Shader : Object
    {
    }
}
