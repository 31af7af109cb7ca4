using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A unit spawned by the match itself rather than from a card.
	/// </summary>
	[Serializable]
	public class MinionDef : UnitDef
	{
		public override UnitType UnitType
		{
			get { return UnitType.Minion; }
		}
	}
}
