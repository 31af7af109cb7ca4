/*
 * Shake strengths Small 1 to Large 3, plus Chest at 4.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eScreenShake
	{
		None = 0,
		Small = 1,
		Medium = 2,
		Large = 3,
		Chest = 4,
	}
}
