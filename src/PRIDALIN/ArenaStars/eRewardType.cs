/*
 * Reward kinds with explicit values; Skin, Chest and Card are 5 to 7.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eRewardType
	{
		None = 0,
		HardCurrency = 1,
		SoftCurrency = 2,
		UNUSED_1 = 3,
		UNUSED_2 = 4,
		Skin = 5,
		Chest = 6,
		Card = 7
	}
}
