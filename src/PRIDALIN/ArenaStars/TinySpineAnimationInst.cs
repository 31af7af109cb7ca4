/*
 * Wraps a Spine SkeletonAnimation for one unit, driving its playback from a TinySpineAnimationDef.
 * Callers construct it, call Initialize to load the skeleton data, optional skin and optional
 * Spine event hookup, then call PlayAnimation and Tick each frame. PlayAnimation records the
 * current animation, starts it on track 0 and builds a fresh list of timed events from the def.
 * Tick counts those events down and passes due ones to the registered handlers. A finished
 * non-looping clip resets the current animation to None.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;


namespace PRIDALIN.ArenaStars
{
	public class TinySpineAnimationInst
	{
		private TinySpineAnimationDef _def;
		private UnitDef _unitDef;
		protected SkeletonAnimation _spineSkeleton;
		private eSpineAnimationType _currentAnimation;
		private float _timeScale;
		private TrackEntry _curEntry;
		protected eUnitFacingDirection _facingDirection;
		private Dictionary<eSpineAnimationEventType, ProcessedSpineEventData> _eventCache = new Dictionary<eSpineAnimationEventType, ProcessedSpineEventData>();
		/// <summary>
		/// Events still pending for the animation now playing, each holding its remaining time;
		/// replaced on every PlayAnimation.
		/// </summary>
		private List<SpineEventInst> _currentEvents;
		private event Action<ProcessedSpineEventData> _onEventHandlers;
        private UnitAvatar _unit;
        private bool _hookupSoundEvents;

		public TinySpineAnimationInst(UnitAvatar unit, TinySpineAnimationDef def, UnitDef unitDef, SkeletonAnimation spineSkeleton, bool hookupSoundEvents = false)
		{
            _unit = unit;
			_def = def;
            _unitDef = unitDef;
			_spineSkeleton = spineSkeleton;
            _hookupSoundEvents = hookupSoundEvents;
		}

        public eUnitFacingDirection FacingDirection
        {
            get { return _facingDirection; }
        }

		/// <summary>
		/// The skin is applied only for Princess units, and only when the skeleton data contains a
		/// skin with that name.
		/// </summary>
		public void Initialize(eUnitFacingDirection initialFacingDirection, string skinName = "")
		{
			_def.Initialize();

			if (_def.skeletonDataAsset != null)
			{
                // initialFlipX is set before Initialize(overwrite: true), so the rebuilt skeleton
                // starts facing left when asked.
                bool flipX = initialFacingDirection == eUnitFacingDirection.Left;
                _spineSkeleton.initialFlipX = flipX;
				_spineSkeleton.skeletonDataAsset = _def.skeletonDataAsset;
				_spineSkeleton.Initialize(overwrite: true);

                if (!skinName.IsNullOrEmpty() && _unitDef.UnitType == UnitType.Princess)
                {
                    Skin skin = _spineSkeleton.skeleton.data.FindSkin(skinName);

                    if (skin != null)
                    {
                        _spineSkeleton.Skeleton.SetSkin(skinName);
                    }
                }

                if (_hookupSoundEvents)
                {
                    _spineSkeleton.AnimationState.Event += HandleAnimationEvents;
                }
			}

			// Reset even when the def has no skeleton data.
			_timeScale = 1f;
		}

        public float GetAnimationLength(eSpineAnimationType anim)
		{
			return _def.GetAnimationLength(anim);
		}

        public Vector3? GetSkeletonBonePosition(eSpineAnimationEventType eventType, eSpineBoneType boneType)
		{
			return _def.GetSkeletonBonePosition(_currentAnimation, eventType, boneType);
		}

        /// <summary>
        /// _facingDirection keeps the logical direction, while the flip can be inverted by
        /// Game.visuallyFlip: facing Right with visuallyFlip set gives FlipX true.
        /// </summary>
        public void SetFacingDirection(eUnitFacingDirection direction)
        {
            _facingDirection = direction;
            bool shouldFlip = direction == eUnitFacingDirection.Left;
            if (Game.instance != null && Game.instance.visuallyFlip)
            {
                shouldFlip = !shouldFlip;
            }
            _spineSkeleton.Skeleton.FlipX = shouldFlip;
        }

        public void AddAnimationEventHandler(Action<ProcessedSpineEventData> handler)
        {
            _onEventHandlers += handler;
        }

        public void RemoveAnimationEventHandler(Action<ProcessedSpineEventData> handler)
        {
            _onEventHandlers -= handler;
        }

		/// <summary>
		/// Changes only the Spine entry's speed, not _timeScale, which Tick uses; does nothing
		/// before the first PlayAnimation.
		/// </summary>
		public void UpdateTimeScale(float scale)
		{
			if(_curEntry != null)
			{
				_curEntry.timeScale = scale;
			}
		}

		/// <summary>
		/// Returns 0 without touching the skeleton when the def has no name for the animation;
		/// otherwise returns the clip's duration divided by timeScale.
		/// </summary>
		public float PlayAnimation(eSpineAnimationType animation, float elapsed = 0f, float timeScale = 1, bool loop = false, Action onComplete = null)
		{
			string animationName = _def.GetAnimationName(animation);
			if (String.IsNullOrEmpty(animationName))
			{
				return 0f;
			}

            // Per-unit overrides keyed on clip name, unit id and unit type replace the caller's
            // loop argument.
            if (animationName == "Ability1_Idle" && _unit != null && _unit.UnitDef.id == 13  && _unit.UnitDef.UnitType == UnitType.TeamFighter)
            {
                loop = true;
            }

            if (animationName == "Ability3_Idle" && _unit != null && _unit.UnitDef.id == 2 && _unit.UnitDef.UnitType == UnitType.Princess)
            {
                loop = true;
            }

            if (animationName == "Attack" && _unit != null && _unit.UnitDef.id == 19 && _unit.UnitDef.UnitType == UnitType.TeamFighter)
            {
                loop = true;
            }

            if (animationName == "Walk" && _unit != null && _unit.UnitDef.id == 18 && _unit.UnitDef.UnitType == UnitType.TeamFighter)
            {
                loop = false;
            }

           
            _currentAnimation = animation;

            if (_unit != null && _unit.UnitDef != null)
            {
                for (int i = 0; i < _unit.UnitDef.loopingSounds.Length; i++)
                {
                    LoopSoundAnimPair lsap = _unit.UnitDef.loopingSounds[i];
                    if (lsap.animation == animation)
                    {
                        // The predicate stays true only while the paired animation is still
                        // current, so a later PlayAnimation of another animation makes it return
                        // false.
                        Game.PlaySound(lsap.sound, (t) => { return _currentAnimation == lsap.animation; });
                    }
                }
            }
			// A negative start offset is clamped to 0.
			elapsed = Mathf.Max(0, elapsed);

			// Track 0 is replaced, so whatever was playing there stops.
			_curEntry = _spineSkeleton.state.SetAnimation(0, animationName, loop);
			_curEntry.timeScale = timeScale;

            if (_unit != null && animation == eSpineAnimationType.Idle && _unit.UnitDef.randomizeIdle)
            {
                // Randomized idles ignore elapsed: with AnimationEnd 2 s and Random.value 0.25 the
                // clip starts at 0.5 s.
                elapsed = _curEntry.AnimationEnd * UnityEngine.Random.value;
            }
			_curEntry.TrackTime = elapsed;

			// Pending events of the previous animation are dropped, not fired.
			_currentEvents = new List<SpineEventInst>();
			List<ProcessedSpineEventData> events = _def.GetEventsForAnimation(animation);

			for (int j = 0; j < events.Count; j++)
			{
				_currentEvents.Add(new SpineEventInst(events[j]));
			}

			_eventCache.Clear();

            _timeScale = timeScale;
			// Complete fires at the end of every loop; only a non-looping entry resets the current
			// animation and runs onComplete.
			_curEntry.Complete += delegate(TrackEntry trackEntry)
			{
				if (!_curEntry.loop)
				{
					_currentAnimation = eSpineAnimationType.None;
					onComplete.SafeInvoke();
				}
			};

			// The clip duration is divided by the time scale, so a 2 s clip at timeScale 2
			// reports 1 s.
			return _curEntry.animation.duration / _timeScale;
		}

		/// <summary>
		/// Each pending event's time drops by dt * _timeScale: with dt 0.1, scale 2 and 0.3 left,
		/// it reaches 0.1, then fires on the next tick. Sound events are removed without reaching
		/// handlers. Returns the current animation, None once a non-looping clip has completed.
		/// </summary>
		public eSpineAnimationType Tick(float dt)
		{
			if (_currentEvents != null)
			{
				for (int i = 0; i < _currentEvents.Count; i++)
				{
					SpineEventInst inst = _currentEvents[i];
					inst.time -= dt * _timeScale;
					if (inst.time <= 0)
					{
						if (inst.def.eventType != eSpineAnimationEventType.Sound)
						{
							_onEventHandlers.SafeInvoke(inst.def);
						}
						_currentEvents.RemoveAt(i);
						// Steps back after RemoveAt so the element shifted into slot i is not
						// skipped.
						i--;
					}
					else
					{
						// Stores inst back into the list so the decremented time is kept even when
						// the element is a copy.
						_currentEvents[i] = inst;
					}
				}
			}

			return _currentAnimation;
		}

        /// <summary>
        /// Subscribed only when sound hookup was requested: a Sound event's int value is cast to
        /// the sound type and played; an Effect event's string is passed to the unit.
        /// </summary>
        private void HandleAnimationEvents(TrackEntry trackEntry, global::Spine.Event e)
        {
            if (e.data.name == "Sound")
            {
				eSoundFXType fx = (eSoundFXType)e.intValue;
                Game.PlaySound(fx);
            }
            else if (e.Data.name == "Effect")
            {
                _unit.RunSpineEffect(e.String);
            }
        }

        public eSpineAnimationType CurrentAnimation()
        {
            return _currentAnimation;
        }

        /// <summary>
        /// Defaults to Animation and reads the byte at level as the map; Animation or Facing give
        /// Id, while other values, a null array or an out-of-range level keep Animation. The level
        /// increment stays local because level is passed by value.
        /// </summary>
        public static void StaticLookupSubReferenceType(byte[]references, out eBattleScriptVariableType type, int level)
        {
            type = eBattleScriptVariableType.Animation;
            if (references != null && level < references.Length && level < references.Length)
            {
                eUnitAniamtionVariableMap varMap = (eUnitAniamtionVariableMap)references[level++];
                switch (varMap)
                {
                    
                    case eUnitAniamtionVariableMap.Animation:
                        type = eBattleScriptVariableType.Id;
                        break;
                    case eUnitAniamtionVariableMap.Facing:
                        type = eBattleScriptVariableType.Id;
                        break;
                }
            }
        }
    }
}
