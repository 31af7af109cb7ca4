using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A pack of hard currency (star shards) bought with real money; identifier is the store's
	/// product id.
	/// </summary>
	[Serializable]
	public class IAPStarShardItemDef : TinyDefinition
	{
		public string identifier;
		public int amount;
		public string iconName;
		public string nameToken;

		public string Name
		{
			get { return TinyLoc.GetText(nameToken); }
		}
	}
}
