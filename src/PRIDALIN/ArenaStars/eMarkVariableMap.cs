/*
 * Mark variable slots: This is 0 and Count is 1.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eMarkVariableMap
	{
		This = 0,
		Count = 1,
	}
}
