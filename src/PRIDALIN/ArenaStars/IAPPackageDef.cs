using System;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A bundle bought with real money (identifier is the store's product id): its rewards, how
	/// often it may be bought (0 for no limit) and the saving it advertises.
	/// </summary>
	[Serializable]
	public class IAPPackageDef : TinyDefinition
	{
		public string identifier;
		public int purchaseLimit;
		public int savingPercent;
		public List<RewardInst> rewards = new List<RewardInst>();
	}
}
