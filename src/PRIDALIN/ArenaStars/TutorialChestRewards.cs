/*
 * Pairs a tutorial chest's ChestDef id with the fixed rewards it grants.
 */
using UnityEngine;
using System;

using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
	[Serializable]
	public class TutorialChestRewards
	{
		public int chestDefId;
		public RewardInst[] rewards = new RewardInst[0];
	}
}
