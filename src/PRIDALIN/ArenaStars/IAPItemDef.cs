using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// An item the store sells for in-game currency (skins derive from it): its price, rarity,
	/// archetype and the texts and image of its details popup.
	/// </summary>
	[Serializable]
	public class IAPItemDef : TinyDefinition
	{
		public eCurrencyType currencyType;
		public int cost;
		public eRarityType rarity;
		public eUnitArchetype archetype;
		public int tempAmount;
		public string description;
		public string detailsImage;

		public override System.Collections.Generic.List<string> ErrorCheck()
		{
			var errors = base.ErrorCheck();
			if (currencyType != eCurrencyType.None && cost <= 0)
			{
				errors.Add(GetType().Name + " id " + id + " has an invalid cost of " + cost + " for currencyType " + currencyType + ", must be greater than 0");
			}
			return errors;
		}
	}
}
