/*
 * Attribute variable slots: This 0, Value 1, Percent 2, MaxValue 3.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eAttributeVariableMap
	{
		This = 0,
		Value = 1,
		Percent = 2,
		MaxValue = 3,
	}
}
