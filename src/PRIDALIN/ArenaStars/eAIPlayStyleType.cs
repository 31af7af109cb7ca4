/*
 * Play styles with None at 0; COUNT equals 3, the member total before it.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eAIPlayStyleType
	{
		None = 0,
		Offensive = 1,
		Defensive = 2,
		COUNT = 3
	}
}
