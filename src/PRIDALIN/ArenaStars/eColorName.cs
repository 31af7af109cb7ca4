/*
 * Named tint colors, Default 0 through PoisonGreen 10, explicitly numbered in declared order.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eColorName
	{
		Default = 0,
		AttackSpeedBuff = 1,
		SpeedBuff = 2,
		AttackDebuff = 3,
		SpeedDebuff = 4,
		AttackBuff = 5,
		StunningYellow = 6,
		FlamingRed = 7,
		PrincessPurple = 8,
		RoyalYellow = 9,
		PoisonGreen = 10
	}
}
