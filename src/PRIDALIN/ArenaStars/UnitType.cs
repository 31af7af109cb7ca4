namespace PRIDALIN.ArenaStars
{
	///<summary>Unit Type where Princess has multiple variations that needed to be categorised referenced in TinyUnit and BattleMetric</summary>
	public enum UnitType
	{
		/// <summary>
		/// -1 is a special value meaning the caller's own type; keep its value fixed.
		/// </summary>
		MyType = -1, //DO NOT MOVE
		NotDefined = 0,
		Manakin,
		Princess,
		Engine,
		TeamFighter,
		Minion,
	}
}
