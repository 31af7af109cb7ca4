// Stand-in for the Unity engine (not the engine itself): shader property ids.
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
