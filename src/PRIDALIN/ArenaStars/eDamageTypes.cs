/*
 * Eight damage types, 0 to 7, with COUNT at 8.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eDamageTypes
	{
		Regular = 0,
		Ranged = 1,
		Siege = 2,
		Magic = 3,
		Pierce = 4,
		Hero = 5,
		Engine = 6,
		HiddenPure = 7,
		COUNT = 8,
	}
}
