/*
 * Daily store item kinds 1 to 5; None is 0 and COUNT is 6.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eDailyStoreItemType
	{
		None = 0,
		SoftCurrency = 1,
		HardCurrency = 2,
		HeroCard = 3,
		TroopCard = 4,
		ArenaChest = 5,
		COUNT = 6,
	}
}
