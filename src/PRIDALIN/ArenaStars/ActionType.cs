/*
 * Lists fifteen actions, numbered implicitly from 0 in declared order, so inserting a member
 * shifts every later value.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ActionType
	{
		AttackOtherPrincess,
		TargetPrincess,
		UseCard,
		UseAbility,
		MoveToTarget,
		TargetClosestUnit,
		IdleUnit,
		UseAbilityInstant,
		FindTacticalPosition,
		MoveToTacticalPosition,
		SetTacticalMind,
		TargetUnitWithinAutoRange,
		AvoidEnemies,
		UnSetTacticalMind,
		DekeOut
	}
}
