using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A pooled particle effect prefab (death puff, explosion, scorch mark...). It is done when
	/// none of its particle systems is alive any more and at least minLifeTime has passed; Game
	/// then despawns it. A billboarded effect turns to face the battle camera each tick.
	/// </summary>
	public class PrefabEffect : MonoBehaviour
	{
		/// <summary>
		/// The prefab's own rotation, used unless the caller gives one.
		/// </summary>
		public Vector3 eulers;
		public float minLifeTime;
		public bool isAPreloading;

		private PrefabEffects _metadata;
		private ParticleSystem[] _systems = new ParticleSystem[0];
		private bool _billboard;
		private float _age;

		public Vector3 Eulers
		{
			get { return transform.localEulerAngles; }
			set { transform.localEulerAngles = value; }
		}

		public bool BillBoard
		{
			get { return _billboard; }
			set
			{
				_billboard = value;
				FaceCamera();
			}
		}

		public void SetContent(PrefabEffects metadata)
		{
			_metadata = metadata;
			_age = 0f;
			isAPreloading = false;
			_systems = GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < _systems.Length; i++)
			{
				_systems[i].Play(false);
			}
		}

		/// <summary>
		/// Returns true once the effect has finished.
		/// </summary>
		public bool Tick(float dt)
		{
			_age += dt;
			FaceCamera();
			if (_age < minLifeTime)
			{
				return false;
			}
			for (int i = 0; i < _systems.Length; i++)
			{
				if (_systems[i] != null && _systems[i].IsAlive(false))
				{
					return false;
				}
			}
			return true;
		}

		void FaceCamera()
		{
			if (_billboard && ArenaStars.instance != null && ArenaStars.BattleCamera != null)
			{
				transform.rotation = ArenaStars.BattleCamera.transform.rotation;
			}
		}

		/// <summary>
		/// Stops the effect's particles and clears the reference.
		/// </summary>
		public static void Kill(ref PrefabEffect effect)
		{
			if (effect != null)
			{
				for (int i = 0; i < effect._systems.Length; i++)
				{
					if (effect._systems[i] != null)
					{
						effect._systems[i].Stop(false);
					}
				}
			}
			effect = null;
		}
	}
}
