// Stand-in for the Unity engine (not the engine itself): GradientColorKey, computed for real.
using System;

namespace UnityEngine
{
    /// <summary>The colour a Gradient has at a time in [0, 1] (its alpha is not used).</summary>
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }
}
