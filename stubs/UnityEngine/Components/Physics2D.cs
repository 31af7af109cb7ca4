// Stand-in for the Unity engine (not the engine itself): 2D ray casts against the box colliders of active objects.
namespace UnityEngine
{
    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static partial class Physics2D
    {
        /// <summary>
        /// The first enabled box collider the ray meets within the distance; a zero direction tests
        /// the origin point alone. Each box is its size around its offset, scaled and placed by its
        /// transform (rotation is ignored).
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            foreach (var go in GameObject.AllObjects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var box in go.GetComponents<BoxCollider2D>())
                {
                    if (!box.enabled) continue;
                    var t = box.transform;
                    var scale = t.lossyScale;
                    var center = (Vector2)t.TransformPoint(box.offset);
                    var half = new Vector2(Mathf.Abs(box.size.x * scale.x), Mathf.Abs(box.size.y * scale.y)) * 0.5f;
                    float d;
                    if (!Hit(origin, direction, center - half, center + half, out d) || d > distance || d >= bestDistance) continue;
                    bestDistance = d;
                    best = new RaycastHit2D { collider = box, distance = d, point = origin + direction.normalized * d };
                }
            }
            return best;
        }

        static bool Hit(Vector2 o, Vector2 dir, Vector2 min, Vector2 max, out float distance)
        {
            distance = 0f;
            if (dir.sqrMagnitude == 0f) return o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y;
            var n = dir.normalized;
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? n.x : n.y, lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Mathf.Abs(da) < 1e-8f) { if (oa < lo || oa > hi) return false; continue; }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; }
                tMin = Mathf.Max(tMin, t1);
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }
}
