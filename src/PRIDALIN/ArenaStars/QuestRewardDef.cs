using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One reward tier of a quest: the progress needed to reach it and the reward it gives.
	/// </summary>
	[Serializable]
	public class QuestRewardDef
	{
		public int goal;
		public RewardInst reward;
	}
}
