using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The drawn form of one projectile. It is pooled, moved from frame to frame like a unit, and
	/// goes back to the pool when the server reports it gone.
	/// </summary>
	public class ProjectileAvatar : MonoBehaviour
	{
		public MatchUpdate.Projectile lastFrame;
		public MatchUpdate.Projectile nextFrame;
		/// <summary>
		/// Frame pairs since the last one that carried this projectile.
		/// </summary>
		public int notUpdated;

		private uint _id;
		private int _teamId;
		private ProjectileDef _def;
		private Vector3 _lerpFrom;
		private Vector3 _lerpTo;
		private float _lerpTime;
		private float _lerpElapsed;
		private bool _disposed;

		public uint Id { get { return _id; } }
		public int TeamId { get { return _teamId; } }
		public ProjectileDef Def { get { return _def; } }

		public void SetContent(MatchUpdate.Projectile projData)
		{
			_id = projData.id;
			_teamId = projData.teamId;
			_def = TinyDefinition.LookupDefinition<ProjectileDef>(projData.defId);
			_disposed = false;
			notUpdated = 0;
			lastFrame = projData;
			nextFrame = null;
			transform.position = projData.position;
			_lerpFrom = _lerpTo = projData.position;
			_lerpTime = _lerpElapsed = 0f;
			// The visuals are mirrored for a projectile fired to the left.
			bool left = projData.facingDirection == eUnitFacingDirection.Left;
			if (Game.instance != null && Game.instance.visuallyFlip)
			{
				left = !left;
			}
			Vector3 scale = transform.localScale;
			transform.localScale = new Vector3(Mathf.Abs(scale.x) * (left ? -1f : 1f), scale.y, scale.z);
		}

		public void DirectUpdate(MatchUpdate.Projectile projData)
		{
			transform.position = projData.position;
			_lerpFrom = _lerpTo = projData.position;
			_lerpTime = 0f;
			lastFrame = projData;
			if (projData.disposed)
			{
				OnDeath(true);
			}
		}

		/// <summary>
		/// Starts the move to the newer frame's place; without a newer frame it stays put.
		/// </summary>
		public void LerpUpdates(float time)
		{
			notUpdated++;
			if (nextFrame == null)
			{
				return;
			}
			_lerpFrom = transform.position;
			_lerpTo = nextFrame.position;
			_lerpTime = time;
			_lerpElapsed = 0f;
		}

		public void Tick(float dt)
		{
			if (_lerpTime > 0f)
			{
				_lerpElapsed += dt;
				transform.position = Vector3.Lerp(_lerpFrom, _lerpTo, Mathf.Clamp01(_lerpElapsed / _lerpTime));
			}
		}

		/// <summary>
		/// The projectile has hit or run out; it goes back to the pool where it is.
		/// </summary>
		public void OnDeath(bool playEffect)
		{
			Cleanup();
		}

		public void Cleanup()
		{
			if (_disposed)
			{
				return;
			}
			_disposed = true;
			lastFrame = null;
			nextFrame = null;
			_lerpTime = 0f;
			TinyObjectPooling.Despawn(this);
		}
	}
}
