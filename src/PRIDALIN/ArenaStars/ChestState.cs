/*
 * Chest states; Null is -1, which places it below Locked at 0.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ChestState
	{
		Null = -1,
		Locked = 0,
		Unlocking = 1,
		Unlocked = 2
	}
}
