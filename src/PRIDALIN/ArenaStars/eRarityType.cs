/*
 * Rarities Common 0 to Heroic 4; Null is -1 and COUNT is 5.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eRarityType
	{
		Null = -1,
		Common = 0,
		Rare = 1,
		Epic = 2,
		Legendary = 3,
		Heroic = 4,
		COUNT = 5,
	}
}
