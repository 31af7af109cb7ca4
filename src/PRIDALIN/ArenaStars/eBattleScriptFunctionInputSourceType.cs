/*
 * Where a script function input comes from, values 0 to 3.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eBattleScriptFunctionInputSourceType
	{
		FromDef = 0,
		Variable = 1,
		Either = 2,
		OptionalVariable = 3
	}
}
