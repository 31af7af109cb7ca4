/*
 * Three views: Overview is 0, Fighters 1, Princess 2.
 */
namespace PRIDALIN.ArenaStars
{
	public enum TeamEditCenteredState
	{
		Overview,
		Fighters,
		Princess
	}
}
