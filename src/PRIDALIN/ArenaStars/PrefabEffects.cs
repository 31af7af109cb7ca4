using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A prefab effect's entry in the game definition: its prefab, and the variant shown for the
	/// other team where the effect has one.
	/// </summary>
	[Serializable]
	public class PrefabEffects
	{
		public ePrefabEffectType type;
		public PrefabEffect prefab;
		public PrefabEffect otherTeamPrefab;
	}
}
