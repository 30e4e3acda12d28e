// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Base of the shapes rays can hit. Only active, enabled colliders are hit.</summary>
    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>World axis-aligned bounds.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>Nearest hit along a normalized world direction, at distance &gt;= 0, from outside the shape.</summary>
        internal virtual bool IntersectRay(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }

        internal bool IsLive => this && enabled && gameObject.activeInHierarchy;

        // Ray against a box (localCenter, localSize) in this transform's space, scaled and rotated with it.
        internal bool IntersectBox(Vector3 localCenter, Vector3 localSize, Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Transform t = transform;
            Vector3 lo = t.InverseTransformPoint(origin);
            Vector3 ld = t.InverseTransformPoint(origin + direction) - lo;
            Vector3 half = new Vector3(System.Math.Abs(localSize.x), System.Math.Abs(localSize.y), System.Math.Abs(localSize.z)) * 0.5f;
            Vector3 bmin = localCenter - half, bmax = localCenter + half;
            if (!Bounds.SlabTest(lo, ld, bmin, bmax, out float tEnter, out float tExit, out int axis, out bool entering)) return false;
            if (!entering || axis < 0) return false; // starting inside: the engine reports no hit
            Vector3 lp = lo + ld * tEnter;
            Vector3 ln = Vector3.zero;
            ln[axis] = ld[axis] > 0f ? -1f : 1f;
            // World normal: perpendicular to the face's two edges as they lie in the world.
            int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
            Vector3 e1 = Vector3.zero, e2 = Vector3.zero; e1[a1] = 1f; e2[a2] = 1f;
            Vector3 wp = t.TransformPoint(lp);
            Vector3 we1 = t.TransformPoint(lp + e1) - wp, we2 = t.TransformPoint(lp + e2) - wp;
            Vector3 wn = Vector3.Cross(we1, we2).normalized;
            if (Vector3.Dot(wn, t.TransformPoint(lp + ln) - wp) < 0f) wn = -wn;
            // Texture coordinates across the face: Z faces u=X v=Y, X faces u=Z v=Y, Y faces u=X v=Z.
            int ua = axis == 0 ? 2 : 0, va = axis == 1 ? 2 : 1;
            float u = bmax[ua] > bmin[ua] ? (lp[ua] - bmin[ua]) / (bmax[ua] - bmin[ua]) : 0f;
            float v = bmax[va] > bmin[va] ? (lp[va] - bmin[va]) / (bmax[va] - bmin[va]) : 0f;
            hit.m_Collider = this;
            hit.m_Point = wp;
            hit.m_Normal = wn;
            hit.m_Distance = (wp - origin).magnitude;
            hit.m_TextureCoord = new Vector2(u, v);
            return true;
        }

        // World AABB of a box in this transform's space.
        internal Bounds BoxBounds(Vector3 localCenter, Vector3 localSize)
        {
            Transform t = transform;
            Vector3 h = localSize * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(localCenter), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(localCenter + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => BoxBounds(center, size);
        internal override bool IntersectRay(Vector3 origin, Vector3 direction, out RaycastHit hit) => IntersectBox(center, size, origin, direction, out hit);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)); }
        }

        public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); } }

        internal override bool IntersectRay(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 oc = origin - c;
            float b = Vector3.Dot(oc, direction);
            float cc = oc.sqrMagnitude - r * r;
            if (cc < 0f) return false; // starting inside
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float t = -b - (float)System.Math.Sqrt(disc);
            if (t < 0f) return false;
            hit.m_Collider = this;
            hit.m_Point = origin + direction * t;
            hit.m_Normal = (hit.m_Point - c).normalized;
            hit.m_Distance = t;
            return true;
        }
    }
}
