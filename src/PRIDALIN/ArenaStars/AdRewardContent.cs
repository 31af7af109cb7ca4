using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// One step of the rewarded-ad ladder: the currency a watched ad pays and the base amount the
	/// ads config grows into the amount shown.
	/// </summary>
	[Serializable]
	public class AdRewardContent
	{
		public eCurrencyType currency;
		public int amount;
	}
}
