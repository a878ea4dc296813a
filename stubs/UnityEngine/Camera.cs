// Stand-in for Unity (UnityEngine): not the engine; Camera keeps its settings and does the screen/viewport/world conversions of its projection.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        // Normalized viewport rect on the screen.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        float m_aspect = -1f;
        public float aspect { get { return m_aspect > 0f ? m_aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } set { m_aspect = value; } }

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => (int)Math.Round(pixelRect.width);
        public int pixelHeight => (int)Math.Round(pixelRect.height);

        // Every camera made (components are always constructed), so lookups need not walk the scene.
        static readonly List<Camera> s_all = new List<Camera>();
        public Camera() { s_all.Add(this); }

        // Enabled cameras on active GameObjects in loaded scenes, in drawing order (depth, then creation order).
        public static Camera[] allCameras
        {
            get
            {
                s_all.RemoveAll(c => c == null);
                var list = s_all.FindAll(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy);
                var order = new List<Camera>(list);
                list.Sort((a, b) => a.depth != b.depth ? a.depth.CompareTo(b.depth) : order.IndexOf(a).CompareTo(order.IndexOf(b)));
                return list.ToArray();
            }
        }
        public static int allCamerasCount => allCameras.Length;
        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] all = allCameras;
                foreach (var c in all) if (c.CompareTag("MainCamera")) return c;
                return all.Length > 0 ? all[0] : null;
            }
        }
        // Set only while a camera renders; nothing renders here.
        public static Camera current => null;

        public void Render() { }

        // Camera space here: x right, y up, z the distance along the camera's forward (scale is ignored, as Unity does).
        Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;
        Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = ToLocal(p); Vector2 hs = HalfSize(l.z);
            if (hs.y == 0f) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3(0.5f + l.x / (2f * hs.x), 0.5f + l.y / (2f * hs.y), l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 hs = HalfSize(v.z);
            return ToWorld(new Vector3((v.x - 0.5f) * 2f * hs.x, (v.y - 0.5f) * 2f * hs.y, v.z));
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (s.x - r.x) / r.width : 0f, r.height != 0f ? (s.y - r.y) / r.height : 0f, s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));

        // Rays start on the near plane: through the point for a perspective camera, straight ahead for an orthographic one.
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }
}
