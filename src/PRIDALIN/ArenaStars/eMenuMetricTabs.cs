/*
 * Menu tabs 0 to 4; unlike eMainSelectionType, Home is 0 and Team 1.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eMenuMetricTabs
	{
		Home = 0,
		Team = 1,
		Store = 2,
		Events = 3,
		Guild = 4,
	}
}
