/*
 * Names the inputs a decision can read, forty-seven in all, implicitly numbered from 0 in declared
 * order, so PrincessHealth is 0 and OtherUsingAbility is 46. No member sets its own value, so
 * adding a member anywhere but the end shifts every number after it.
 */
namespace PRIDALIN.ArenaStars
{
	public enum DecisionContext
	{
		PrincessHealth,
		OtherPrincessHealth,
		PrincessTargetSet,
		LastActionTime,
		CardEffectiveness,
		CardManaCost,
		DistanceToTarget,
		IsMoving,
		CardAffordPercent,
		CanMove,
		TargetInsideEngagement,
		CanUseAbility,
		OtherPrincessAlive,
		ValidTarget,
		TargetsInFront,
		EnemiesInRadius,
		FriendliesInRadius,
		TargetHealthPercentage,
		AbilityActive,
		FlatValue,
		TargetEngagementRatio,
		LastCardPlayedTime,
		OtherPrincessArenaDepth,
		OtherAbilityActive,
		IsTransmutated,
		IsAlive,
		CardIsSpawning,
		CardTimerExpired,
		LastAbilityTime,
		HasTacticalPosition,
		InTacticalPosition,
		LastFindTacTime,
		HasTacticalMind,
		TargetInsideAutoRange,
		CurrentTargetInsideAutoRange,
		TacticalPositionExists,
		TimeSinceLastTacCheck,
		CanSpawnCard,
		EngineIsAlive,
		IsAggressive,
		IsDefensive,
		StyleFactor,
		DeathRatio,
		PullBackTimerRunning,
		DelayedBeforeMoving,
		FinishedDeke,
		OtherUsingAbility
	}
}
