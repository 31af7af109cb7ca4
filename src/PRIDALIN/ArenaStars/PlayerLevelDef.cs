using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A player (account) level: the experience it takes and what reaching it gives.
	/// </summary>
	[Serializable]
	public class PlayerLevelDef : TinyDefinition
	{
		public int level;
		public int experienceRequired;
		public ePlayerLevelUpgradeType upgradeType;
		/// <summary>The bonus the upgrade gives, as a fraction (0.05 is 5 %).</summary>
		public float upgradeValue;
		public RewardInst[] rewards = new RewardInst[0];
	}
}
