// Stand-in for the Unity engine (not the engine itself): where a 3D ray met a collider.
namespace UnityEngine
{
    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }
}
