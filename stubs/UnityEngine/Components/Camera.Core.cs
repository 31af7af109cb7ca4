// Stand-in for the Unity engine (not the engine itself): a camera's projection computed for real; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class Camera
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        /// <summary>The viewport in normalized screen coordinates.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect { get { return pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; } }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main { get { foreach (var c in cameras) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c; return null; } }
        public static Camera[] allCameras { get { return cameras.FindAll(c => c.isActiveAndEnabled).ToArray(); } }

        void Awake() { cameras.Add(this); }
        void OnDestroy() { cameras.Remove(this); }

        public void Render() { }

        /// <summary>Half the view's height at a distance along the camera's forward axis.</summary>
        float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z), w = h * aspect;
            var t = transform;
            return t.position + t.right * ((v.x * 2f - 1f) * w) + t.up * ((v.y * 2f - 1f) * h) + t.forward * v.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z), w = h * aspect;
            return new Vector3(w == 0f ? 0.5f : (local.x / w + 1f) * 0.5f, h == 0f ? 0.5f : (local.y / h + 1f) * 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
    }
}
