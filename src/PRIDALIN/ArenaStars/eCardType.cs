/*
 * Card kinds 1 to 4, with None at 0 and COUNT at 5.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eCardType
	{
		None = 0,
		Hero = 1,
		Troop = 2,
		Engine = 3,
		Spell = 4,
		COUNT = 5,
	}
}
