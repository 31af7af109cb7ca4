// Stand-in for the Unity engine (not the engine itself): colliders keep their shape, and a 3D collider its on switch; no physics runs.
namespace UnityEngine
{
    public partial class Collider2D
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
    }

    public partial class BoxCollider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public partial class CircleCollider2D
    {
        public float radius { get; set; } = 0.5f;
    }

    public partial class Collider
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public partial class BoxCollider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
}
