/*
 * Opponent modes Multi 0, Solo 1, AI 2; COUNT is 3.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eOpponentModes
	{
		Multi = 0,
		Solo = 1,
		AI = 2,
		COUNT = 3,
	}
}
