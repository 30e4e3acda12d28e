// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Ray and line queries against the active, enabled colliders (no dynamics).</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;   // every layer but 2 (Ignore Raycast)

        /// <summary>
        /// Only stored here, since this stub runs no simulation that reads it, while Unity applies
        /// gravity to every non-kinematic Rigidbody on each physics step.
        /// </summary>
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        internal static void ResetState() { gravity = new Vector3(0f, -9.81f, 0f); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            RaycastHit[] all = Cast(origin, direction, distance, layerMask, true);
            if (all.Length == 0) return false;
            hitInfo = all[0];
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, layerMask);
        }

        // Hits sorted by distance (only the nearest when nearestOnly).
        static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float distance, int layerMask, bool nearestOnly)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f || distance < 0f) return hits.ToArray();
            foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
            {
                if (!c.IsLive) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.IntersectRay(origin, dir, out RaycastHit hit) && hit.distance <= distance)
                    hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            if (nearestOnly && hits.Count > 1) hits.RemoveRange(1, hits.Count - 1);
            return hits.ToArray();
        }
    }
}
