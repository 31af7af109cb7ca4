/*
 * Ability variable slots: This is 0, Value0–Value4 are 1–5, DamageType is 6, and
 * IntValue0–IntValue4 are 7–11.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eAbilityVariableMap
	{
		This = 0,
		Value0 = 1,
		Value1 = 2,
		Value2 = 3,
		Value3 = 4,
		Value4 = 5,
		DamageType = 6,
		IntValue0 = 7,
		IntValue1 = 8,
		IntValue2 = 9,
		IntValue3 = 10,
		IntValue4 = 11
	}
}
