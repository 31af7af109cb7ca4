/*
 * Four application states, implicitly numbered 0 to 3 in declared order.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ApplicationState
	{
		Loading,
		MainScreen,
		SearchingForMatch,
		InBattle
	}
}
