using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// The Spine skeleton a unit is drawn with (spineFile, loaded as a SkeletonDataAsset) and the game's
    /// view of its clips. An animation type with no clip has no name, a length of zero and no events.
    /// </summary>
    [Serializable]
    public class TinySpineAnimationDef
    {
        public string spineFile;
        public List<ProcessedSpineAnimationData> animations = new List<ProcessedSpineAnimationData>();

        [NonSerialized]
        public SkeletonDataAsset skeletonDataAsset;

        [NonSerialized]
        private Dictionary<eSpineAnimationType, ProcessedSpineAnimationData> _animationLookup;

        private static readonly List<ProcessedSpineEventData> NoEvents = new List<ProcessedSpineEventData>();

        /// <summary>
        /// Safe to call again: the asset and the lookup are built on the first call only.
        /// </summary>
        public void Initialize()
        {
            if (skeletonDataAsset == null && !String.IsNullOrEmpty(spineFile))
            {
                skeletonDataAsset = Resources.Load<SkeletonDataAsset>(spineFile);
            }

            if (_animationLookup == null)
            {
                _animationLookup = new Dictionary<eSpineAnimationType, ProcessedSpineAnimationData>();
                for (int i = 0; i < animations.Count; i++)
                {
                    _animationLookup[animations[i].animationType] = animations[i];
                }
            }
        }

        private ProcessedSpineAnimationData Lookup(eSpineAnimationType anim)
        {
            Initialize();
            ProcessedSpineAnimationData data;
            _animationLookup.TryGetValue(anim, out data);
            return data;
        }

        public string GetAnimationName(eSpineAnimationType anim)
        {
            ProcessedSpineAnimationData data = Lookup(anim);
            return data != null ? data.name : null;
        }

        public float GetAnimationLength(eSpineAnimationType anim)
        {
            ProcessedSpineAnimationData data = Lookup(anim);
            return data != null ? data.length : 0f;
        }

        public List<ProcessedSpineEventData> GetEventsForAnimation(eSpineAnimationType anim)
        {
            ProcessedSpineAnimationData data = Lookup(anim);
            return data != null ? data.events : NoEvents;
        }

        /// <summary>
        /// Where the bone stands at the first event of that type in the clip; null when the clip, the
        /// event or the bone is not in the data.
        /// </summary>
        public Vector3? GetSkeletonBonePosition(eSpineAnimationType anim, eSpineAnimationEventType eventType, eSpineBoneType boneType)
        {
            List<ProcessedSpineEventData> events = GetEventsForAnimation(anim);
            for (int i = 0; i < events.Count; i++)
            {
                if (events[i].eventType == eventType)
                {
                    return events[i].GetBonePosition(boneType);
                }
            }
            return null;
        }
    }
}
