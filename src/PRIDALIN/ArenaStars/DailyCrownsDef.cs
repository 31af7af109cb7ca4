using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The daily crown chest: how many crowns fill it, how often it refreshes, the chest it gives,
	/// and how many first-arena wins unlock it.
	/// </summary>
	[Serializable]
	public class DailyCrownsDef
	{
		public int chestDefId;
		public int requiredCrowns;
		public int refreshHours;
		public int requiredArea1Wins;
	}
}
