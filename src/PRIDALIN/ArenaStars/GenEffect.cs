using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A pooled effect made from a GenEffectDef (the tap marker, a selection light...). It can
	/// follow a transform at an offset and face the way its owner faces. Game ticks the live ones
	/// and despawns those that are dead.
	/// </summary>
	public class GenEffect : MonoBehaviour
	{
		/// <summary>
		/// Seconds an effect lives; 0 or less lives until killed.
		/// </summary>
		public float lifeTime;
		public bool dead;

		private GenEffectDef _def;
		private GenEffectSpineData _spineData;
		private GenEffectScriptData _scriptData;
		private IDirectional _directionalOwner;
		private Transform _follow;
		private Vector3 _followOffset;
		private float _age;

		public GenEffectDef Def { get { return _def; } }

		public void SetContent(GenEffectDef def, GenEffectSpineData spineData, GenEffectScriptData scriptData, IDirectional directionalOwner)
		{
			_def = def;
			_spineData = spineData;
			_scriptData = scriptData;
			_directionalOwner = directionalOwner;
			_follow = null;
			_followOffset = Vector3.zero;
			_age = 0f;
			dead = false;
			gameObject.SetActive(true);
			UpdateFacing();
		}

		public void FollowTransform(Transform target, Vector3 offset)
		{
			_follow = target;
			_followOffset = offset;
			UpdatePosition();
		}

		public void SetFollowOffset(Vector3 offset)
		{
			_followOffset = offset;
		}

		public void Tick(float dt)
		{
			if (dead)
			{
				return;
			}
			_age += dt;
			UpdatePosition();
			UpdateFacing();
			if (lifeTime > 0f && _age >= lifeTime)
			{
				dead = true;
			}
		}

		void UpdatePosition()
		{
			if (_follow != null)
			{
				transform.position = _follow.position + _followOffset;
			}
		}

		void UpdateFacing()
		{
			if (_directionalOwner != null)
			{
				Vector3 scale = transform.localScale;
				float sign = _directionalOwner.FacingDirection() == eUnitFacingDirection.Left ? -1f : 1f;
				transform.localScale = new Vector3(Mathf.Abs(scale.x) * sign, scale.y, scale.z);
			}
		}

		/// <summary>
		/// Lets go of what the effect was following and hides it; Game then despawns it.
		/// </summary>
		public void Cleanup()
		{
			_follow = null;
			_directionalOwner = null;
			_def = null;
			_spineData = null;
			_scriptData = null;
			dead = true;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Marks an effect dead (Game despawns it on its next tick) and clears the reference.
		/// </summary>
		public static void Kill(ref GenEffect effect)
		{
			if (effect != null)
			{
				effect.dead = true;
			}
			effect = null;
		}
	}
}
