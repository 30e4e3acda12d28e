// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>A mesh is only its bounds here (and vertices if a caller sets them).</summary>
    public class Mesh : Object
    {
        public Bounds bounds;

        public Mesh() { }
    }

    /// <summary>Holds the mesh; layouts give its bounds with size and center.</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>Size of the mesh bounds (a new mesh is made if there is none).</summary>
        public Vector3 size
        {
            get { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero; }
            set { Mesh m = EnsureMesh(); Bounds b = m.bounds; b.size = value; m.bounds = b; }
        }

        Mesh EnsureMesh()
        {
            if (sharedMesh == null) sharedMesh = new Mesh { name = gameObject != null ? gameObject.name : "Mesh" };
            return sharedMesh;
        }
    }
}
