using System.Collections;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A team's engine in battle. It is a unit that does not walk: it opens its doors at the start,
	/// and when it falls it explodes and stays on the field as a wreck (dead) instead of going away.
	/// </summary>
	public class EngineAvatar : UnitAvatar
	{
		public bool dead;
		public bool finishedIntroAnimation;

		public override void SetContent(MatchUpdate.Unit unitData, ulong packetId)
		{
			dead = false;
			finishedIntroAnimation = false;
			base.SetContent(unitData, packetId);
		}

		/// <summary>
		/// The doors open and stay open; finishedIntroAnimation is set once they have.
		/// </summary>
		public IEnumerator PlayEngineIntroSequenceCR()
		{
			finishedIntroAnimation = false;
			float length = SetAnimation(eSpineAnimationType.EngineDoorsOpen, 0f, 1f, _facing);
			if (length > 0f)
			{
				yield return new WaitForSeconds(length);
			}
			if (!dead)
			{
				SetAnimation(eSpineAnimationType.EngineDoorsOpenIdle, 0f, 1f, _facing);
			}
			finishedIntroAnimation = true;
		}

		/// <summary>
		/// The engine blows up: an explosion in the team's colour, a large screen shake and the
		/// destroyed animation. The wreck stays until the match is cleaned up.
		/// </summary>
		public override void PlayDeathAnimation(bool playEffects = true)
		{
			if (dead)
			{
				return;
			}
			dead = true;
			_disposed = true;
			_health = 0f;
			SetAnimation(eSpineAnimationType.EngineDestroyed, 0f, 1f, _facing);
			if (playEffects && Game.instance != null)
			{
				Game.instance.CreatePrefabEffect(ePrefabEffectType.EngineExplosion, transform.position, _facing == eUnitFacingDirection.Left, teamId: _teamId);
				Game.ScreenShake(eScreenShake.Large);
			}
		}
	}
}
