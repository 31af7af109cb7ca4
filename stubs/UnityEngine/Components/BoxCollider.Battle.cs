// Stand-in for the Unity engine (not the engine itself): a 3D box collider's shape and its on switch.
namespace UnityEngine
{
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
