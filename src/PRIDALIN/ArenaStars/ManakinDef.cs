using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A training dummy unit.
	/// </summary>
	[Serializable]
	public class ManakinDef : UnitDef
	{
		public override UnitType UnitType
		{
			get { return UnitType.Manakin; }
		}
	}
}
