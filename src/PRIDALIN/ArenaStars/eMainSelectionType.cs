/*
 * Main selections Team 0 to Store 2; None is -1 and COUNT is 3.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eMainSelectionType
	{
		None = -1,
		Team = 0,
		Home = 1,
		Store = 2,
		COUNT = 3
	}
}
