// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Where a ray met a collider.</summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        internal Vector2 m_TextureCoord;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Collider collider => m_Collider;
        /// <summary>On a box: 0..1 across the face that was hit; zero elsewhere.</summary>
        public Vector2 textureCoord => m_TextureCoord;
    }
}
