using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// One clip of a skeleton as the game knows it: which game animation it plays, the clip's name in
    /// the Spine data, its length in seconds at time scale 1, and its events in time order.
    /// </summary>
    [Serializable]
    public class ProcessedSpineAnimationData
    {
        public eSpineAnimationType animationType;
        public string name;
        public float length;
        public List<ProcessedSpineEventData> events = new List<ProcessedSpineEventData>();
    }
}
