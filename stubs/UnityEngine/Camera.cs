// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    /// <summary>Perspective (or orthographic) projection between the world and the screen; nothing is drawn.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;          // vertical, degrees
        public float nearClipPlane = 0.3f;
        public float depth;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);   // normalized viewport on the screen
        float m_Aspect = -1f;

        /// <summary>The enabled camera on an active object tagged MainCamera (lowest depth first).</summary>
        public static Camera main
        {
            get
            {
                Camera best = null;
                foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
                    if (c.enabled && c.CompareTag("MainCamera") && (best == null || c.depth < best.depth)) best = c;
                return best;
            }
        }

        public float aspect
        {
            get { if (m_Aspect > 0f) return m_Aspect; float h = pixelHeight; return h > 0f ? pixelWidth / h : 1f; }
            set { m_Aspect = value; }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public float pixelWidth => rect.width * Screen.width;
        public float pixelHeight => rect.height * Screen.height;

        // Camera space: x right, y up, z forward (the transform's axes, scale ignored).
        Vector3 ToWorld(Vector3 cameraSpace) => transform.position + transform.rotation * cameraSpace;
        Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        float TanHalfFov => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Camera-space point at depth z for a viewport point.
        Vector3 ViewportToCamera(Vector3 v)
        {
            float nx = 2f * v.x - 1f, ny = 2f * v.y - 1f;
            if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, v.z);
            return new Vector3(nx * TanHalfFov * aspect * v.z, ny * TanHalfFov * v.z, v.z);
        }

        Vector3 CameraToViewport(Vector3 c)
        {
            if (orthographic)
                return new Vector3((c.x / (orthographicSize * aspect) + 1f) * 0.5f, (c.y / orthographicSize + 1f) * 0.5f, c.z);
            float z = c.z;
            if (Math.Abs(z) < 1e-7f) z = 1e-7f;
            return new Vector3((c.x / (z * TanHalfFov * aspect) + 1f) * 0.5f, (c.y / (z * TanHalfFov) + 1f) * 0.5f, c.z);
        }

        Vector3 ScreenToViewport(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
        }

        Vector3 ViewportToScreen(Vector3 v)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        /// <summary>Ray from the near plane through a screen point (pixels, bottom-left origin).</summary>
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewport(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToCamera(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic) return new Ray(ToWorld(near), transform.rotation * Vector3.forward);
            Vector3 dir = transform.rotation * near;
            return new Ray(ToWorld(near), dir);
        }

        /// <summary>Screen pixels (bottom-left origin); z is the distance along the camera's forward axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreen(WorldToViewportPoint(position));
        public Vector3 WorldToViewportPoint(Vector3 position) => CameraToViewport(ToCamera(position));
    }
}
