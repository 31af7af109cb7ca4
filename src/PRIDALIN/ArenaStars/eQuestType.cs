/*
 * Quest kinds: CrownRush is 1, PlayCard is 2; None is 0 and COUNT is 3.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eQuestType
	{
		None = 0,
		CrownRush = 1,
		PlayCard = 2,
		COUNT = 3,
	}
}
