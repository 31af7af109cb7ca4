using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A chest offered in the store; its price and contents are the ChestDef's.
	/// </summary>
	[Serializable]
	public class IAPChestDef : TinyDefinition
	{
		public int chestDefId;
		/// <summary>
		/// Where the chest's tile stands in the store's chest group, lowest first.
		/// </summary>
		public int sortOrder;
	}
}
