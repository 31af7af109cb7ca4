/*
 * A single filter kind, Team, with explicit value 0.
 */
namespace PRIDALIN.ArenaStars
{
	public enum PlayerInfoFilterTypes
	{
		Team = 0
	}
}
