using UnityEngine;
using TitanSerializer;
using System;
using ProxyCore;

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
