// Stand-in for the Unity engine (not the engine itself): Random, computed for real.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The engine's shared random source, here on System.Random. Not thread-safe, like the
    /// engine's, which is for the main thread only.
    /// </summary>
    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>Starts the sequence again from seed, so the numbers that follow repeat.</summary>
        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); }
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>
        /// An int from min up to but not including max; min when the two are equal. With max below
        /// min the range is (max, min].
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return (int)(minInclusive + (long)(rng.NextDouble() * ((long)maxExclusive - minInclusive)));
            }
            if (maxExclusive < minInclusive)
            {
                return (int)(minInclusive - (long)(rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
            return minInclusive;
        }

        /// <summary>A point in the disc of radius 1, evenly spread over its area.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }

        /// <summary>A point on the sphere of radius 1, evenly spread over its surface.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                // z is uniform in [-1, 1] on a sphere (Archimedes), the angle round it uniform too.
                double z = rng.NextDouble() * 2.0 - 1.0;
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        /// <summary>A point in the ball of radius 1, evenly spread over its volume.</summary>
        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(rng.NextDouble(), 1.0 / 3.0); }
        }
    }
}
