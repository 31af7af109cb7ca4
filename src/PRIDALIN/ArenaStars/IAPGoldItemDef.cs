using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A pack of soft currency (gold) bought with star shards.
	/// </summary>
	[Serializable]
	public class IAPGoldItemDef : TinyDefinition
	{
		public string identifier;
		public int amount;
		public int starShardCost;
		public string iconName;
		public string nameToken;
		public int sortOrder;

		public string Name
		{
			get { return TinyLoc.GetText(nameToken); }
		}
	}
}
