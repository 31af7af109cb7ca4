using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A platform achievement, progressed by one player stat towards goalAmount.
	/// </summary>
	[Serializable]
	public class AchievementDef : TinyDefinition
	{
		public string platformId;
		public ePlayerStatType goalType;
		public long goalAmount;
	}
}
