using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A time-limited offer of packages: how long it stays up (availableForMinutes, 0 for no
	/// limit), after how many hours it comes back, how often it may be bought (0 for no limit),
	/// and the packages for each spending tier.
	/// </summary>
	[Serializable]
	public class IAPOfferDef : TinyDefinition
	{
		public string titleToken;
		public int purchaseLimit;
		public int availableForMinutes;
		public int representHours;
		public IAPOfferSpendTier[] packageSpendTiers = new IAPOfferSpendTier[0];

		public override List<string> ErrorCheck()
		{
			var errors = base.ErrorCheck();
			for (int t = 0; t < packageSpendTiers.Length; ++t)
			{
				int[] ids = packageSpendTiers[t].packageIds;
				for (int i = 0; i < ids.Length; ++i)
				{
					if (LookupDefinition<IAPPackageDef>(ids[i]) == null)
					{
						errors.Add("IAPOfferDef id " + id + " spend tier " + t + " names IAPPackageDef " + ids[i] + ", which doesnt exist");
					}
				}
			}
			return errors;
		}
	}
}
