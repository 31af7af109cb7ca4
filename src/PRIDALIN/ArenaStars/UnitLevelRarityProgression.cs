using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One row of the card upgrade table: at this level, a card of this rarity needs amount copies
	/// and cost soft currency to go up a level.
	/// </summary>
	[Serializable]
	public class UnitLevelRarityProgression
	{
		public eRarityType rarity;
		public int level;
		public int amount;
		public int cost;
		/// <summary>The player experience the upgrade gives.</summary>
		public int xp;
	}
}
