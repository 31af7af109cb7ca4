/*
 * Player stats with explicit values 0 to 10; the arena-win members aren't contiguous, so
 * Arena2PlusWins is 1 but Arena1PlusWins is 8.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ePlayerStatType
	{
		None = 0,
		Arena2PlusWins = 1,
		Arena3PlusWins = 2,
		Crowns = 3,
		Wins = 4,
		CardUpgrades = 5,
		Trophies = 6,
		Xp = 7,
		Arena1PlusWins = 8,
		Arena4PlusWins = 9,
		Arena5PlusWins = 10,
	}
}
