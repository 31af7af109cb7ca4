using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The colours one side of a battle is drawn with (ours or theirs): unit tint, princess
	/// spotlight, ghost and spawn, and the engine's particles, flash, projectile and explosion.
	/// </summary>
	[Serializable]
	public class TeamColorDef
	{
		public Color colorTint = Color.white;
		public Color engineParticleColor = Color.white;
		public Color princessSpotlightColor = Color.white;
		public Color engineExplosionColor = Color.white;
		public Color unitDeathSparklesColor = Color.white;
		public Color engineFlashColor = Color.white;
		public Color engineProjectileColor = Color.white;
		public Color princessGhostColor = Color.white;
		public Color princessSpawnColor = Color.white;
	}
}
