/*
 * Carries the data for a player level-up popup and its close callback.
 */
using System;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class PlayerLevelUpContent
	{
		public PlayerLevelDef lastLevelDef;

		public int newLevel;

		public bool maxLevel;

		public Action onClose;
	}
}
