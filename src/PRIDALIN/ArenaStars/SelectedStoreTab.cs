/*
 * Store tabs are numbered 0 to 3; NONE comes last, as 4.
 */
namespace PRIDALIN.ArenaStars
{
	public enum SelectedStoreTab
	{
		Featured,
		Deals,
		Chests,
		Currency,
		NONE,
	}
}
