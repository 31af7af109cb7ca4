// Stand-in for the Unity engine (not the engine itself): a camera's settings, its projection between world, viewport and screen, and the ray from it through a point of the screen.
namespace UnityEngine
{
    public partial class Camera
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = Color.black;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public bool useOcclusionCulling { get; set; } = true;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        /// <summary>The part of the screen the camera draws to, in viewport units.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.AllObjects)
                {
                    if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public float pixelWidth { get { return Screen.width * rect.width; } }
        public float pixelHeight { get { return Screen.height * rect.height; } }
        public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

        /// <summary>Nothing is drawn in the stand-in.</summary>
        public void Render() { }

        // Half the height of the view at the distance z in front of the camera.
        float HalfHeight(float z) { return orthographic ? orthographicSize : Mathf.Abs(z) * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            var local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            return new Vector3((s.x - rect.x * Screen.width) / pixelWidth, (s.y - rect.y * Screen.height) / pixelHeight, s.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

        /// <summary>
        /// From the camera through the screen point: a perspective ray leaves the camera's place, an
        /// orthographic one leaves the point on the near plane along the view.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            if (orthographic)
            {
                return new Ray(near, transform.rotation * Vector3.forward);
            }
            return new Ray(transform.position, near - transform.position);
        }
    }
}
