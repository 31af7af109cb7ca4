using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One step of the rewarded-ad ladder: the currency and base amount it pays.
	/// </summary>
	[Serializable]
	public class AdRewardContent
	{
		public eCurrencyType currency;
		public int amount;
	}
}
