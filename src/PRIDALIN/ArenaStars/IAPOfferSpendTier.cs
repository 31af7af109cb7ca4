using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The packages an offer shows to a player of one spending tier.
	/// </summary>
	[Serializable]
	public class IAPOfferSpendTier
	{
		public int[] packageIds = new int[0];
	}
}
