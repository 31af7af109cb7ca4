/*
 * Two edit modes: Stats is 0 and Skins is 1.
 */
namespace PRIDALIN.ArenaStars
{
	public enum PrincessEditState
	{
		Stats,
		Skins
	}
}
