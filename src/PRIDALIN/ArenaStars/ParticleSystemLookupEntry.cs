using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A particle system's entry in the game definition: the prefab and the rotation it spawns with.
	/// </summary>
	[Serializable]
	public class ParticleSystemLookupEntry
	{
		public eParticleSystemType type;
		public GameObject particleSystemPrefab;
		public Vector3 rotation;
	}
}
