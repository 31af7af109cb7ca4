/*
 * Unit behavior kinds, every member numbered explicitly 0 to 37 in declared order, so the next
 * free value is 38. Target getters sit near the start, the Prioritize members at 19–22 and 25, and
 * attack, movement and setup styles fill the rest.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eBehaviorType
	{
		None = 0,
		GetClosestNonFlyingUnit = 1,
		GetClosestUnit = 2,
		GetHero = 3,
		MeleeAttack = 4,
		ProjectileAttack = 5,
		AtPoint = 6,
		Retaliate = 7,
		KeepIdealDistance = 8,
		AreaAttack = 9,
		TargetEngine = 10,
		TargetPrincess = 11,
		AttackInRadius = 12,
		FollowPrincess = 13,
		GetFurthestTarget = 14,
		BladeMoveAttack = 15,
		GetClosestFlyingUnit = 16,
		WyrmBurrowToTarget = 17,
		PogoAttack = 18,
		PrioritizeClosestUnit = 19,
		PrioritizePrincess = 20,
		PrioritizeFurthest = 21,
		PrioritizeFlying = 22,
		RahmCharge = 23,
		RahmHornAttack = 24,
		PrioritizeFriendlyHero = 25,
		KeepFriendlyGroupPosition = 26,
		SpeakerAttack = 27,
		SpeakerDestruct = 28,
		PogoMove = 29,
		IdleUnit = 30,
		ChargeAbility = 31,
		ChargeAbilityExclusive = 32,
		UnleashChargedAttack = 33,
		KeepToTheBackOfArena = 34,
		HypnoCloakAttack = 35,
		HypnoAttackInRadius = 36,
		TurretSetup = 37,
	}
}
