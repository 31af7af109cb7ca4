// Stand-in for the Unity engine (not the engine itself): GradientAlphaKey, computed for real.
using System;

namespace UnityEngine
{
    /// <summary>The alpha a Gradient has at a time in [0, 1].</summary>
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
