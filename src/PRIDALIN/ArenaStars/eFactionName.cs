/*
 * Factions 1 to 6; None is 0 and COUNT is 7.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eFactionName
	{
		None = 0,
		Knights = 1,
		Nobles = 2,
		Otherlings = 3,
		Outlaws = 4,
		Mek = 5,
		Manakin = 6,
		COUNT = 7,
	}
}
