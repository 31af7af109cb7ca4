// Stand-in for the Unity engine (not the engine itself): a wait of some seconds that only count while a condition holds.
using System;

namespace UnityEngine
{
    public sealed partial class WaitUntil
    {
        /// <summary>Waits until the seconds have passed, counting only the frames in which countWhile holds.</summary>
        public WaitUntil(float seconds, Func<bool> countWhile) : this(Counter(seconds, countWhile)) { }

        static Func<bool> Counter(float seconds, Func<bool> countWhile)
        {
            float counted = 0f;
            int lastFrame = Time.frameCount;
            return () =>
            {
                if (Time.frameCount != lastFrame)
                {
                    lastFrame = Time.frameCount;
                    if (countWhile()) counted += Time.deltaTime;
                }
                return counted >= seconds;
            };
        }
    }
}
