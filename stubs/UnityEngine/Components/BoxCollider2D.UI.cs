// Stand-in for the Unity engine (not the engine itself): a 2D box collider's size and offset.
namespace UnityEngine
{
    public partial class BoxCollider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }
    }
}
