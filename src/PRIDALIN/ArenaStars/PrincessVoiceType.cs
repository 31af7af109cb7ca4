/*
 * Voice line categories, thirteen members implicitly numbered 0 to 12.
 */
namespace PRIDALIN.ArenaStars
{
	public enum PrincessVoiceType
	{
		KO,
		FinalKO,
		Spawn,
		Move,
		Ability_1,
		Ability_2,
		Ability_3,
		Attack,
		TapAttack,
		TakeDamage,
		Victory,
		Equiped,
		MatchFound
	}
}
