using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The rewarded-ad ladder: each ad watched moves the player one step up adRewards, and each
	/// step pays its amount grown by growthPerStep for every step before it.
	/// </summary>
	[Serializable]
	public class RewardedAdsConfig
	{
		public AdRewardContent[] adRewards = new AdRewardContent[0];
		public float growthPerStep;

		/// <summary>
		/// The amount a step pays: amount * (1 + growthPerStep * step index); a content not on the
		/// ladder pays its plain amount.
		/// </summary>
		public int GetGrowthValue(AdRewardContent content)
		{
			int index = Array.IndexOf(adRewards, content);
			return Mathf.RoundToInt(content.amount * (1f + growthPerStep * Mathf.Max(0, index)));
		}
	}
}
