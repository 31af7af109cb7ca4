/*
 * Script operations: arithmetic at 1–5, plus plain assignment, value assignment, and combining.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eBattleScriptOperationType
	{
		Assign = 0,
		Addition = 1,
		Subtraction = 2,
		Multiplication = 3,
		Division = 4,
		ModularDivision = 5,
		AssignValue = 6,
		CombineValue = 7
	}
}
