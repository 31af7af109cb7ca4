// Stand-in for the Unity engine (not the engine itself): AnimationCurve, computed for real.
using System;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A float function of time made of keyframes, joined by cubic Hermite segments that follow
    /// the keys' tangents. Before the first key and after the last it holds the end value.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys in time order; setting it replaces them all.</summary>
        public Keyframe[] keys
        {
            get { return keyList.ToArray(); }
            set
            {
                keyList.Clear();
                if (value != null)
                {
                    keyList.AddRange(value);
                    SortKeys();
                }
            }
        }

        [JsonIgnore]
        public int length { get { return keyList.Count; } }

        /// <summary>Adds a key with flat tangents. Returns its index, or -1 if a key already has that time.</summary>
        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        /// <summary>Returns the index of the new key, or -1 if a key already has its time.</summary>
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < keyList.Count && keyList[index].time < key.time)
            {
                index++;
            }
            if (index < keyList.Count && keyList[index].time == key.time)
            {
                return -1;
            }
            keyList.Insert(index, key);
            return index;
        }

        public float Evaluate(float time)
        {
            int count = keyList.Count;
            if (count == 0)
            {
                return 0f;
            }
            Keyframe first = keyList[0];
            Keyframe last = keyList[count - 1];
            if (count == 1 || time <= first.time)
            {
                return first.value;
            }
            if (time >= last.time)
            {
                return last.value;
            }

            int next = 1;
            while (keyList[next].time < time)
            {
                next++;
            }
            return Hermite(keyList[next - 1], keyList[next], time);
        }

        /// <summary>Straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, slope),
                new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        /// <summary>S-curve from (timeStart, valueStart) to (timeEnd, valueEnd), flat at both ends.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            // An infinite tangent makes a step: hold the left value until the next key.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            // Tangents are per unit of time, so scale them to the segment's length.
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        void SortKeys()
        {
            // OrderBy is stable, so keys with equal times keep the order they were given in.
            List<Keyframe> sorted = keyList.OrderBy(k => k.time).ToList();
            keyList.Clear();
            keyList.AddRange(sorted);
        }
    }
}
