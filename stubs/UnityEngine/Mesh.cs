// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>A mesh is only its bounds here (and vertices if a caller sets them).</summary>
    public class Mesh : Object
    {
        public Bounds bounds;
        Vector3[] m_Vertices = new Vector3[0];

        public Mesh() { }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }
        public int vertexCount => m_Vertices.Length;
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    /// <summary>Holds the mesh; layouts give its bounds with size and center.</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }

        /// <summary>Size of the mesh bounds (a new mesh is made if there is none).</summary>
        public Vector3 size
        {
            get { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero; }
            set { Mesh m = EnsureMesh(); Bounds b = m.bounds; b.size = value; m.bounds = b; }
        }

        /// <summary>Centre of the mesh bounds in local space.</summary>
        public Vector3 center
        {
            get { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; }
            set { Mesh m = EnsureMesh(); Bounds b = m.bounds; b.center = value; m.bounds = b; }
        }

        Mesh EnsureMesh()
        {
            if (sharedMesh == null) sharedMesh = new Mesh { name = gameObject != null ? gameObject.name : "Mesh" };
            return sharedMesh;
        }
    }
}
