using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A troop a player summons from a card.
	/// </summary>
	[Serializable]
	public class TeamFighterDef : UnitDef
	{
		public string fighterUISpriteName;

		public override UnitType UnitType
		{
			get { return UnitType.TeamFighter; }
		}
	}
}
