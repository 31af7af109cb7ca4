// Stand-in for the Unity engine (not the engine itself): 3D ray casts against the box colliders of active objects.
namespace UnityEngine
{
    public static partial class Physics
    {
        /// <summary>
        /// The nearest box collider of an active object that the ray meets within the distance.
        /// Each box is its size around its centre in its transform's space, so the transform's
        /// place, turn and scale all count.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (var go in GameObject.AllObjects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    var t = box.transform;
                    // The ray in the box's own space, where the box is axis aligned.
                    Vector3 o = t.InverseTransformPoint(ray.origin);
                    Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
                    Vector3 half = box.size * 0.5f;
                    float tHit;
                    int axis;
                    if (!Slab(o, d, box.center - half, box.center + half, out tHit, out axis)) continue;
                    Vector3 point = t.TransformPoint(o + d * tHit);
                    float distance = (point - ray.origin).magnitude;
                    if (distance > maxDistance || distance >= best) continue;
                    best = distance;
                    Vector3 n = Vector3.zero;
                    n[axis] = d[axis] > 0f ? -1f : 1f;
                    hitInfo = new RaycastHit { collider = box, point = point, distance = distance, normal = (t.rotation * n).normalized };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance);
        }

        // The entry of the ray o + d * t (t >= 0) into the box; a ray starting inside enters at 0.
        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter, out int enterAxis)
        {
            tEnter = 0f;
            enterAxis = 0;
            float tExit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis], t2 = (max[axis] - o[axis]) / d[axis];
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tEnter) { tEnter = t1; enterAxis = axis; }
                tExit = Mathf.Min(tExit, t2);
                if (tEnter > tExit) return false;
            }
            return true;
        }
    }
}
