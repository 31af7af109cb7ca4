/*
 * Ways a profile item unlocks, from None at 0 through ArenaUnlocked at 7.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ePlayerProfileUnlockType
	{
		None = 0,
		DefaultOwned = 1,
		Rewarded = 2,
		CardToLevel = 3,
		AcquiredCard = 4,
		PlayerLevel = 5,
		Wins = 6,
		ArenaUnlocked = 7
	}
}
