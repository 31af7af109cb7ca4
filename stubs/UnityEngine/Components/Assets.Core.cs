// Stand-in for the Unity engine (not the engine itself): shader property ids, and a navigation agent with no navigation mesh.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Shader
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>One id for each property name, in the order names are first asked for.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }
}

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
