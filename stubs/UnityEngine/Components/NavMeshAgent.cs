// Stand-in for the Unity engine (not the engine itself): a navigation agent with no navigation mesh.
namespace UnityEngine.AI
{
    /// <summary>An agent with no navigation mesh: it never has a path and stands still.</summary>
    public partial class NavMeshAgent
    {
        public bool pathPending { get { return false; } }
        public bool hasPath { get { return false; } }
        public float remainingDistance { get { return 0f; } }
        public float stoppingDistance { get; set; }
        public Vector3 velocity { get; set; }
    }
}
