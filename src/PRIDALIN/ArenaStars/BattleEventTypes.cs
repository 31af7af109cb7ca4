/*
 * Battle event kinds with explicit values 0 to 12, so each name keeps its number even if lines
 * move.
 */
namespace PRIDALIN.ArenaStars
{
	public enum BattleEventTypes
	{
		Default = 0,
		UnitDetails = 1,
		AbilityCanceled = 2,
		UnitAttack = 3,
		UnitIdle = 4,
		ForcedExecution = 5,
		UNUSED5 = 6,
		PlayerAttackCommand = 7,
		PlayerMoveCommand = 8,
		UnitDeath = 9,
		UnitSpawn = 10,
		UnitAbility = 11,
		UnitCollision = 12,
	}
}
