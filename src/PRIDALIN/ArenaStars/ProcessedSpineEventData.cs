using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// One event of an animation, taken from the Spine data ahead of time: what kind it is, when it
    /// falls in the clip (seconds at time scale 1), and where the skeleton's bones stand at that moment.
    /// </summary>
    [Serializable]
    public class ProcessedSpineEventData
    {
        public eSpineAnimationEventType eventType;
        public float time;

        /// <summary>
        /// Pairs with bonePositions by index: bonePositions[i] is where boneTypes[i] stands, relative
        /// to the skeleton's root.
        /// </summary>
        public List<eSpineBoneType> boneTypes = new List<eSpineBoneType>();
        public List<Vector3> bonePositions = new List<Vector3>();

        /// <summary>
        /// Null when the bone was not recorded for this event.
        /// </summary>
        public Vector3? GetBonePosition(eSpineBoneType boneType)
        {
            int index = boneTypes.IndexOf(boneType);
            if (index < 0 || index >= bonePositions.Count)
            {
                return null;
            }
            return bonePositions[index];
        }
    }
}
