/*
 * Five armor kinds, 0 to 4, with COUNT equal to 5.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eArmorTypes
	{
		Regular = 0,
		Engine = 1,
		Magic = 2,
		Armored = 3,
		Hero = 4,
		COUNT = 5,
	}
}
