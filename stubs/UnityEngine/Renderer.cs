// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Draws nothing; keeps enabled, materials and bounds. material is this renderer's own copy of sharedMaterial.</summary>
    public class Renderer : Component
    {
        bool m_Enabled = true;
        // Never changed in place (Instantiate copies the reference): always replaced by a new array.
        Material[] m_Materials;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { Material[] m = EnsureMaterials(); return m.Length > 0 ? m[0] : null; }
            set { Material[] m = (Material[])EnsureMaterials().Clone(); if (m.Length == 0) m = new Material[1]; m[0] = value; m_Materials = m; }
        }

        /// <summary>This renderer's own copy of the first material (made on first use).</summary>
        public Material material
        {
            get
            {
                Material[] m = EnsureMaterials();
                if (m.Length == 0) return null;
                if (m[0] != null && m[0].instanceOwner == this) return m[0];
                Material copy = MakeInstance(m[0]);
                Material[] n = (Material[])m.Clone(); n[0] = copy; m_Materials = n;
                return copy;
            }
            set { sharedMaterial = value; }
        }

        Material MakeInstance(Material source)
        {
            Material copy = source != null ? new Material(source) : Material.CreateDefault();
            if (source != null && !copy.name.EndsWith(" (Instance)")) copy.name = source.name + " (Instance)";
            copy.instanceOwner = this;
            return copy;
        }

        Material[] EnsureMaterials()
        {
            if (m_Materials == null || m_Materials.Length == 0) m_Materials = new[] { Material.CreateDefault() };
            return m_Materials;
        }

        /// <summary>World axis-aligned box of the MeshFilter's mesh bounds through the transform.</summary>
        public virtual Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Mesh mesh = mf != null ? mf.sharedMesh : null;
                return mesh != null ? WorldBounds(mesh.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }

        internal Bounds WorldBounds(Bounds local)
        {
            Vector3 c = local.center, h = local.extents;
            Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer { }
}
