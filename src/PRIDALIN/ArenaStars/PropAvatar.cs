using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The drawn form of one prop (a mine, a totem, a zone) left on the field. Props come in every
	/// frame while they exist; one that is reported disposed, or stops coming, is removed.
	/// </summary>
	public class PropAvatar : MonoBehaviour
	{
		public MatchUpdate.Prop lastFrame;
		public uint propId;
		/// <summary>
		/// Set when the prop is gone; Game then drops it from its lists.
		/// </summary>
		public bool disposed;

		private int _teamId;
		private PropDef _def;
		private Vector3 _lerpFrom;
		private Vector3 _lerpTo;
		private float _lerpTime;
		private float _lerpElapsed;

		public int TeamId { get { return _teamId; } }
		public PropDef Def { get { return _def; } }

		public void SetContent(MatchUpdate.Prop propData)
		{
			propId = propData.id;
			_teamId = propData.teamId;
			_def = TinyDefinition.LookupDefinition<PropDef>(propData.defId);
			disposed = false;
			lastFrame = propData;
			transform.position = propData.position;
			_lerpFrom = _lerpTo = propData.position;
			_lerpTime = _lerpElapsed = 0f;
		}

		public void DirectUpdate(MatchUpdate.Prop propData)
		{
			lastFrame = propData;
			transform.position = propData.position;
			_lerpTime = 0f;
			if (propData.disposed)
			{
				OnDeath();
			}
		}

		/// <summary>
		/// Moves to the place in the frame now being left, over the time to the next frame.
		/// </summary>
		public void LerpUpdates(float time)
		{
			if (lastFrame == null || disposed)
			{
				return;
			}
			_lerpFrom = transform.position;
			_lerpTo = lastFrame.position;
			_lerpTime = time;
			_lerpElapsed = 0f;
		}

		public void Tick(float dt)
		{
			if (_lerpTime > 0f && !disposed)
			{
				_lerpElapsed += dt;
				transform.position = Vector3.Lerp(_lerpFrom, _lerpTo, Mathf.Clamp01(_lerpElapsed / _lerpTime));
			}
		}

		public void OnDeath()
		{
			Cleanup();
		}

		public void Cleanup()
		{
			if (disposed)
			{
				return;
			}
			disposed = true;
			lastFrame = null;
			_lerpTime = 0f;
			TinyObjectPooling.Despawn(this);
		}
	}
}
