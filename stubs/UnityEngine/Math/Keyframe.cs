// Stand-in for the Unity engine (not the engine itself): Keyframe, computed for real.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A point of an AnimationCurve: its value at a time and the slopes (value per unit of time)
    /// arriving at it and leaving it.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
            : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }
}
