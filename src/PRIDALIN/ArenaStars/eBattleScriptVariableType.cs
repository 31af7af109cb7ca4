namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Types a script variable can hold. Values are fixed, so new types must be appended.
	/// </summary>
	public enum eBattleScriptVariableType
	{
		//Global Inputs( C#generated data used through out the battle )
		Attributes = 0, //e.g. Pointer to Health
		Attribute = 1, //e.g. Health
		Unit = 2, //e.g. A single Unit
		PlayerInfo = 3, //e.g. Pointer to Mana
		BattleScript = 4, //e.g. "x += 1"
		Number = 5, //e.g. 47.4
		Id = 6,
		Null = 7, //e.g. Used to represent a void statement such as "x = 1;" on an Assignment Operation
		UnitFilterFunction = 8,
		PlayerInfoFilterFunction = 9,
		Position = 10,
		Animation = 11,
		BattleColliderDefinition = 12,
		Color = 13,
		TeamColors = 14,
		BattleAbility = 15,
	}
}
