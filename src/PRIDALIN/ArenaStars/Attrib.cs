/*
 * Unit attributes numbered implicitly from 0; COUNT comes last and equals 21, the number of
 * attributes declared before it.
 */
namespace PRIDALIN.ArenaStars
{
	public enum Attrib
	{
		Health,
		Speed,
		Power,
		Exp,
		AutoAttackRate,
		Aggro,
		DeAggro,
		Mana,
		Acceleration,
		MaxMoveDistance,
		Mass,
		Cooldown,
		AutoAttackRange,
		SpeedRandomOffset,
		EngageDistance,
		MinEngageDistance,
		AttackSpeedMultiplier,
		StunDamageMultiplier,
		AttackDegree,
		MaxHealth,
		FollowDistance,
		COUNT,
	}
}
