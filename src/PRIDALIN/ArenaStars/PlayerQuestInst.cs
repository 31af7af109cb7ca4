using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One quest as the server tracks it for the player: the reward tiers, the progress toward the
	/// current tier's goal and the time it runs out. level counts the tiers already reached, so a
	/// level equal to rewards.Length means every tier is done.
	/// </summary>
	[Serializable]
	public class PlayerQuestInst
	{
		public long id;
		public string nameToken;
		public string descToken;
		public int styleDefId;
		public int endTime;
		public int level;
		public int progress;
		public bool collected;
		public QuestRewardDef[] rewards = new QuestRewardDef[0];

		/// <summary>
		/// Used when the server sends a quest that is already known: everything but the id is
		/// copied, so references held by the UI see the new values.
		/// </summary>
		public static void OverwriteInst(PlayerQuestInst oldInst, PlayerQuestInst newInst)
		{
			oldInst.nameToken = newInst.nameToken;
			oldInst.descToken = newInst.descToken;
			oldInst.styleDefId = newInst.styleDefId;
			oldInst.endTime = newInst.endTime;
			oldInst.level = newInst.level;
			oldInst.progress = newInst.progress;
			oldInst.collected = newInst.collected;
			oldInst.rewards = newInst.rewards;
		}
	}
}
