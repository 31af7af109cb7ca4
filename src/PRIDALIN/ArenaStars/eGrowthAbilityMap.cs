/*
 * Same four names as eBattleColliderFocus, each one value higher because None holds 0.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eGrowthAbilityMap
	{
		None = 0,
		Radius1 = 1,
		Radius2 = 2,
		Angle1 = 3,
		Angle2 = 4
	}
}
