using System;
using System.Collections;
using UnityEngine;
using Spine.Unity;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The drawn form of one unit in battle (princess, team fighter, minion, manakin; engines use
	/// EngineAvatar). Game spawns it from a cached pool and drives it from the match updates: each
	/// new pair of frames starts a move from the older frame's position to the newer one's, and
	/// the older frame's health, facing, animation, hits and death are applied. Only the fields
	/// whose change flags are set in a frame are taken from it.
	/// </summary>
	public class UnitAvatar : MonoBehaviour, IDirectional
	{
		/// <summary>
		/// After this many frame pairs without an update of its own, a unit is taken as gone.
		/// </summary>
		public const int MAX_MISSED_UPDATES = 10;
		/// <summary>
		/// How long the unit's hit tint lasts, in seconds.
		/// </summary>
		public const float DAMAGE_FLASH_TIME = 0.15f;
		/// <summary>
		/// How far ahead of the server a tap moves the princess, in seconds of walking.
		/// </summary>
		public const float PREDICTION_TIME = 0.2f;

		public SkeletonAnimation spineSkeleton;
		public Color damageFlashColor = new Color(1f, 0.4f, 0.4f, 1f);

		public MatchUpdate.Unit lastFrame;
		public MatchUpdate.Unit nextFrame;
		public PrincessDef princessDef;
		public float lastHPPercent;
		public float lastHealth;
		public bool removeForNoRecentUpdates;
		public bool donePrincessIntro;

		protected UnitDef _unitDef;
		protected TinySpineAnimationInst _animations;
		protected CmpHpBar _hpBar;
		protected uint _unitId;
		protected int _teamId;
		protected UnitType _unitType;
		protected int _level;
		protected float _health;
		protected float _maxHealth;
		protected bool _disposed;
		protected eUnitFacingDirection _facing;

		private Vector3 _lerpFrom;
		private Vector3 _lerpTo;
		private float _lerpTime;
		private float _lerpElapsed;
		private MatchUpdate.Unit _lastLerpedFrame;
		private int _missedUpdates;
		private float _damageTimer;
		private Vector3 _predictionVelocity;
		private float _predictionTimer;
		private bool _dying;
		private float _deathTimer;

		public uint UnitId { get { return _unitId; } }
		public int TeamId { get { return _teamId; } }
		public UnitType UnitType { get { return _unitType; } }
		public UnitDef UnitDef { get { return _unitDef; } }
		public int Level { get { return _level; } }
		public float Health { get { return _health; } }

		/// <summary>
		/// True once the unit has died or been cleaned up; it no longer counts as on the field.
		/// </summary>
		public bool Disposed { get { return _disposed; } }

		public Vector3 Position { get { return transform.position; } }

		public Vector2 HpBarOffset { get { return _unitDef != null ? _unitDef.hpBarOffset : Vector2.zero; } }

		public float healthPercent
		{
			get { return _maxHealth > 0f ? Mathf.Clamp01(_health / _maxHealth) : 0f; }
		}

		public eUnitFacingDirection FacingDirection()
		{
			return _facing;
		}

		/// <summary>
		/// Readies a pooled avatar for the unit in a create frame: its definition, team, health,
		/// place, skeleton, first animation, and (for troops) a health bar over it.
		/// </summary>
		public virtual void SetContent(MatchUpdate.Unit unitData, ulong packetId)
		{
			_unitId = unitData.unitId;
			_teamId = unitData.teamId;
			_unitType = unitData.unitType;
			_level = unitData.level;
			_unitDef = LookupUnitDef(unitData.unitType, unitData.unitDefID);
			princessDef = _unitDef as PrincessDef;
			_maxHealth = unitData.maxHealth;
			_health = unitData.curHealth;
			lastHealth = _health;
			lastHPPercent = healthPercent;
			_facing = unitData.facing;
			_disposed = false;
			_dying = false;
			_deathTimer = 0f;
			_damageTimer = 0f;
			_missedUpdates = 0;
			_predictionTimer = 0f;
			removeForNoRecentUpdates = false;
			donePrincessIntro = false;
			lastFrame = unitData;
			nextFrame = null;
			_lastLerpedFrame = null;

			transform.position = unitData.position;
			_lerpFrom = _lerpTo = unitData.position;
			_lerpTime = _lerpElapsed = 0f;

			_animations = null;
			if (_unitDef != null && _unitDef.animationDef != null && spineSkeleton != null)
			{
				_animations = new TinySpineAnimationInst(this, _unitDef.animationDef, _unitDef, spineSkeleton, true);
				_animations.Initialize(_facing);
				_animations.SetFacingDirection(_facing);
				eSpineAnimationType firstAnim = unitData.serializedState.animChanged ? unitData.animationId : eSpineAnimationType.Idle;
				SetAnimation(firstAnim, unitData.animationTimestamp, unitData.animationSpeed > 0f ? unitData.animationSpeed : 1f, _facing);
			}

			// Princesses and engines show their health in the overlay; the others carry a bar.
			if (_hpBar != null)
			{
				_hpBar.Destroy();
				_hpBar = null;
			}
			if (_unitType != UnitType.Princess && _unitType != UnitType.Engine)
			{
				_hpBar = CmpHpBar.Spawn(TinyUI.uiOverlayT);
				_hpBar.SetUnit(this);
			}
		}

		static UnitDef LookupUnitDef(UnitType type, int defId)
		{
			switch (type)
			{
			case UnitType.Princess:
				return TinyDefinition.LookupDefinition<PrincessDef>(defId);
			case UnitType.TeamFighter:
				return TinyDefinition.LookupDefinition<TeamFighterDef>(defId);
			case UnitType.Engine:
				return TinyDefinition.LookupDefinition<EngineDef>(defId);
			case UnitType.Minion:
				return TinyDefinition.LookupDefinition<MinionDef>(defId);
			case UnitType.Manakin:
				return TinyDefinition.LookupDefinition<ManakinDef>(defId);
			}
			return null;
		}

		/// <summary>
		/// Applies a frame at once, place included (outside the match, when frames are not
		/// buffered).
		/// </summary>
		public void DirectUpdate(MatchUpdate.Unit frame, ulong packetId)
		{
			if (frame.serializedState.positionChanged)
			{
				transform.position = frame.position;
				_lerpFrom = _lerpTo = frame.position;
				_lerpTime = _lerpElapsed = 0f;
			}
			ApplyState(frame);
			lastFrame = frame;
		}

		/// <summary>
		/// Makes a frame the one being left: its state applies now, and the next move starts from
		/// where the unit is drawn (or from the frame's place, when the two are too far apart).
		/// </summary>
		public void MoveToNewUpdate(MatchUpdate.Unit frame, ulong packetId)
		{
			if (frame.serializedState.positionChanged)
			{
				Vector3 drawn = transform.position;
				if ((frame.position - drawn).magnitude > Game.MAX_ERROR_SNAP_DISTANCE)
				{
					transform.position = frame.position;
				}
			}
			_lerpFrom = _lerpTo = transform.position;
			_lerpTime = _lerpElapsed = 0f;
			ApplyState(frame);
		}

		/// <summary>
		/// Starts the move towards the newer frame's place over the time between the frames. A unit
		/// that has gone MAX_MISSED_UPDATES pairs without a newer frame is marked for removal.
		/// </summary>
		public void LerpUpdates(float time)
		{
			if (nextFrame == null || nextFrame == _lastLerpedFrame)
			{
				_missedUpdates++;
				if (_missedUpdates >= MAX_MISSED_UPDATES && !_disposed)
				{
					removeForNoRecentUpdates = true;
				}
				return;
			}
			_missedUpdates = 0;
			_lastLerpedFrame = nextFrame;
			if (nextFrame.serializedState.positionChanged)
			{
				_predictionTimer = 0f;
				_lerpFrom = transform.position;
				_lerpTo = nextFrame.position;
				_lerpTime = time;
				_lerpElapsed = 0f;
			}
		}

		/// <summary>
		/// Health, facing, animation, hits and death from a frame; fields without their change flag
		/// are kept.
		/// </summary>
		protected virtual void ApplyState(MatchUpdate.Unit frame)
		{
			if (_disposed)
			{
				return;
			}
			if (frame.serializedState.maxHealthChanged)
			{
				_maxHealth = frame.maxHealth;
			}
			if (frame.serializedState.curHealthChanged)
			{
				_health = frame.curHealth;
			}
			if (frame.hitFrame && frame.damageTaken > 0)
			{
				OnDamaged(frame.damageTaken);
			}
			bool facingChanged = frame.facing != _facing;
			_facing = frame.facing;
			if (frame.isDead)
			{
				_health = 0f;
				PlayDeathAnimation();
				return;
			}
			if (frame.serializedState.animChanged)
			{
				SetAnimation(frame.animationId, frame.animationTimestamp, frame.animationSpeed > 0f ? frame.animationSpeed : 1f, _facing);
			}
			else if (facingChanged && _animations != null)
			{
				_animations.SetFacingDirection(_facing);
			}
		}

		protected virtual void OnDamaged(ushort damage)
		{
			lastHealth = _health + damage;
			_damageTimer = DAMAGE_FLASH_TIME;
			SetSkeletonTint(damageFlashColor);
			Color outline = Game.instance != null ? Game.instance.GetTeamColor(_teamId).colorTint : Color.black;
			GAME.DamageNumber(damage, outline, transform, _teamId == (Game.instance != null ? Game.instance.OurTeamId : 0) ? 1 : 2);
		}

		public void Tick(float dt)
		{
			if (_lerpTime > 0f)
			{
				_lerpElapsed += dt;
				transform.position = Vector3.Lerp(_lerpFrom, _lerpTo, Mathf.Clamp01(_lerpElapsed / _lerpTime));
			}
			else if (_predictionTimer > 0f)
			{
				// Until the server's answer arrives, a tapped princess walks on its own.
				float step = Mathf.Min(dt, _predictionTimer);
				_predictionTimer -= step;
				transform.position += _predictionVelocity * step;
			}
			TickAnimation(dt);
			TickDamageTimer(dt);
			if (_dying)
			{
				_deathTimer -= dt;
				if (_deathTimer <= 0f)
				{
					FinishDeath();
				}
			}
		}

		/// <summary>
		/// Before the match starts the units only animate.
		/// </summary>
		public void PreMatchTick(float dt)
		{
			TickAnimation(dt);
		}

		void TickAnimation(float dt)
		{
			if (_animations != null)
			{
				_animations.Tick(dt);
			}
			if (_hpBar != null)
			{
				_hpBar.Tick(dt);
			}
		}

		/// <summary>
		/// Counts down the hit tint; when it runs out the skeleton's colour is restored.
		/// </summary>
		public void TickDamageTimer(float dt)
		{
			if (_damageTimer > 0f)
			{
				_damageTimer -= dt;
				if (_damageTimer <= 0f)
				{
					_damageTimer = 0f;
					SetSkeletonTint(Color.white);
				}
			}
		}

		void SetSkeletonTint(Color c)
		{
			if (spineSkeleton != null && spineSkeleton.Skeleton != null)
			{
				spineSkeleton.Skeleton.R = c.r;
				spineSkeleton.Skeleton.G = c.g;
				spineSkeleton.Skeleton.B = c.b;
			}
		}

		public virtual void OnMatchStart()
		{
			donePrincessIntro = true;
			if (!_disposed && _animations != null && _animations.CurrentAnimation() == eSpineAnimationType.None)
			{
				SetAnimation(eSpineAnimationType.Idle, 0f, 1f, _facing);
			}
		}

		/// <summary>
		/// When the match ends, movement and predictions stop where the unit stands and the health
		/// bar goes.
		/// </summary>
		public virtual void OnPostMatch()
		{
			_lerpTime = 0f;
			_predictionTimer = 0f;
			if (_hpBar != null)
			{
				_hpBar.Destroy();
				_hpBar = null;
			}
		}

		public float SetAnimation(eSpineAnimationType anim, float elapsed, float speed, eUnitFacingDirection facing)
		{
			_facing = facing;
			if (_animations == null)
			{
				return 0f;
			}
			_animations.SetFacingDirection(facing);
			return _animations.PlayAnimation(anim, elapsed, speed, IsLooping(anim));
		}

		/// <summary>
		/// Standing, walking and the end poses repeat; everything else plays once.
		/// </summary>
		protected static bool IsLooping(eSpineAnimationType anim)
		{
			switch (anim)
			{
			case eSpineAnimationType.Idle:
			case eSpineAnimationType.Move:
			case eSpineAnimationType.Victory:
			case eSpineAnimationType.Defeat:
			case eSpineAnimationType.Stun:
			case eSpineAnimationType.EngineDoorsOpenIdle:
			case eSpineAnimationType.EngineDoorsCloseIdle:
			case eSpineAnimationType.Ability1_Idle:
			case eSpineAnimationType.Ability2_Idle:
			case eSpineAnimationType.Ability3_Idle:
				return true;
			}
			return false;
		}

		/// <summary>
		/// Where a bone of the current animation's attack event is, in the world; the unit's own
		/// place when the animation has no such bone.
		/// </summary>
		public Vector3 GetBonePosition(eSpineBoneType bone)
		{
			Vector3? local = _animations != null ? _animations.GetSkeletonBonePosition(eSpineAnimationEventType.Attack, bone) : null;
			if (!local.HasValue)
			{
				return transform.position;
			}
			Vector3 offset = local.Value;
			bool mirrored = (_facing == eUnitFacingDirection.Left) != (Game.instance != null && Game.instance.visuallyFlip);
			if (mirrored)
			{
				offset.x = -offset.x;
			}
			return transform.position + offset;
		}

		/// <summary>
		/// A tap moves our princess towards it at once, for PREDICTION_TIME at her walking speed,
		/// until the server's frames take over.
		/// </summary>
		public void PredictionMove(Vector3 direction)
		{
			if (_disposed || _unitDef == null)
			{
				return;
			}
			float speed = _unitDef.GetAttribVal(Attrib.Speed, _level);
			_predictionVelocity = direction * speed;
			_predictionTimer = PREDICTION_TIME;
			eUnitFacingDirection facing = direction.x < 0f ? eUnitFacingDirection.Left : eUnitFacingDirection.Right;
			if (_animations == null || _animations.CurrentAnimation() != eSpineAnimationType.Move || facing != _facing)
			{
				SetAnimation(eSpineAnimationType.Move, 0f, 1f, facing);
			}
		}

		public void SetHpBarDepth(ref int depth)
		{
			if (_hpBar != null)
			{
				_hpBar.SetHpBarDepth(ref depth);
			}
		}

		/// <summary>
		/// An "Effect" event of the skeleton names a prefab effect, played at the unit.
		/// </summary>
		public void RunSpineEffect(string effectName)
		{
			ePrefabEffectType type;
			if (Game.instance != null && !string.IsNullOrEmpty(effectName) && Enum.TryParse(effectName, out type))
			{
				Game.instance.CreatePrefabEffect(type, transform.position, _facing == eUnitFacingDirection.Left, teamId: _teamId);
			}
		}

		/// <summary>
		/// Starts the unit's death: it stops counting as on the field, loses its bar, plays its
		/// death animation and is removed when that ends. With effects, a death effect plays too.
		/// </summary>
		public virtual void PlayDeathAnimation(bool playEffects = true)
		{
			if (_dying)
			{
				return;
			}
			_dying = true;
			_disposed = true;
			_health = 0f;
			_lerpTime = 0f;
			_predictionTimer = 0f;
			if (_hpBar != null)
			{
				_hpBar.Destroy();
				_hpBar = null;
			}
			_deathTimer = 0f;
			if (_animations != null)
			{
				_animations.SetFacingDirection(_facing);
				_deathTimer = _animations.PlayAnimation(eSpineAnimationType.Death, 0f, 1f, false);
			}
			if (playEffects && Game.instance != null)
			{
				Game.instance.CreatePrefabEffect(ePrefabEffectType.Death, transform.position, _facing == eUnitFacingDirection.Left, teamId: _teamId);
			}
		}

		/// <summary>
		/// When the death animation has run, sparkles in the team's colour mark the spot and the
		/// avatar goes back to Game's cache.
		/// </summary>
		protected virtual void FinishDeath()
		{
			_dying = false;
			Game game = Game.instance;
			if (game != null)
			{
				game.CreateUnitDeathParticles(transform.position, game.GetTeamColor(_teamId));
			}
			Cleanup();
			if (game != null)
			{
				game.DestroyUnit(this);
			}
		}

		public IEnumerator PlayDelayedAnimation(eSpineAnimationType anim, float delay)
		{
			yield return new WaitForSeconds(delay);
			if (!_disposed)
			{
				SetAnimation(anim, 0f, 1f, _facing);
			}
		}

		public IEnumerator PlayEndGameDeathAnimationCR(float delay)
		{
			yield return new WaitForSecondsRealtime(delay);
			PlayDeathAnimation();
		}

		/// <summary>
		/// The princess appears at her spawn point with her spawn animation; donePrincessIntro is
		/// set once it has played.
		/// </summary>
		public IEnumerator PlayPrincessIntroSequenceCR()
		{
			donePrincessIntro = false;
			if (Game.instance != null)
			{
				Game.instance.CreatePrefabEffect(ePrefabEffectType.Revive, transform.position, _facing == eUnitFacingDirection.Left, teamId: _teamId);
			}
			float length = SetAnimation(eSpineAnimationType.Spawn, 0f, 1f, _facing);
			if (length > 0f)
			{
				yield return new WaitForSeconds(length);
			}
			if (!_disposed)
			{
				SetAnimation(eSpineAnimationType.Idle, 0f, 1f, _facing);
			}
			donePrincessIntro = true;
		}

		/// <summary>
		/// A unit that stopped getting updates is removed at once.
		/// </summary>
		public void CleanupForNotUpdated()
		{
			Cleanup();
			if (Game.instance != null)
			{
				Game.instance.DestroyUnit(this);
			}
		}

		public virtual void Cleanup()
		{
			_disposed = true;
			_dying = false;
			_lerpTime = 0f;
			_predictionTimer = 0f;
			_damageTimer = 0f;
			SetSkeletonTint(Color.white);
			if (_hpBar != null)
			{
				_hpBar.Destroy();
				_hpBar = null;
			}
			_animations = null;
			lastFrame = null;
			nextFrame = null;
		}
	}
}
