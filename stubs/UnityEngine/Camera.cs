// Stand-in for the Unity engine's Camera: holds its settings and projects points (perspective or orthographic).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
                // The first enabled camera tagged "MainCamera"; without one, the first enabled camera.
        public static Camera main
        {
            get
            {
                List<Camera> live = new List<Camera>(FindObjectsOfType<Camera>()).FindAll(c => c.isActiveAndEnabled);
                Camera tagged = live.Find(c => c.gameObject.CompareTag("MainCamera"));
                // Falling back to any enabled camera goes beyond Unity, which gives null when no
                // enabled camera is tagged MainCamera.
                return tagged != null ? tagged : (live.Count > 0 ? live[0] : null);
            }
        }

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        float m_Aspect = -1f;
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; set => m_Aspect = value; }

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => System.Math.Max(1, (int)pixelRect.width);
        public int pixelHeight => System.Math.Max(1, (int)pixelRect.height);

        // Half sizes of the view at distance 1 (perspective) or in world units (orthographic).
        void HalfExtents(out float hw, out float hh)
        {
            hh = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            hw = hh * aspect;
        }

        // z of the result is the distance in front of the camera, as in Unity.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            HalfExtents(out float hw, out float hh);
            float dz = orthographic ? 1f : l.z;
            if (!orthographic && Mathf.Abs(dz) < 1e-6f) dz = 1e-6f;
            return new Vector3((l.x / (dz * hw) + 1f) * 0.5f, (l.y / (dz * hh) + 1f) * 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            HalfExtents(out float hw, out float hh);
            float k = orthographic ? 1f : position.z;
            Vector3 l = new Vector3((position.x * 2f - 1f) * hw * k, (position.y * 2f - 1f) * hh * k, position.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3((p.x - r.x) / pixelWidth, (p.y - r.y) / pixelHeight, p.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3(p.x * pixelWidth + r.x, p.y * pixelHeight + r.y, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
            return new Ray(near, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}
