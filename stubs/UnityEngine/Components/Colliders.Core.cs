// Stand-in for the Unity engine (not the engine itself): colliders keep their shape; no physics runs.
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
}
