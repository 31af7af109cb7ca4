/*
 * How a daily store item is dated: day of week 1 or specific date 2.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eDailyStoreItemDateType
	{
		None = 0,
		DayOfWeek = 1,
		SpecificDate = 2,
	}
}
