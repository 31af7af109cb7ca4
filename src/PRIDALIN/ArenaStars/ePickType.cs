/*
 * Pick shapes: Circle is 0 and Box is 1.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ePickType
	{
		Circle = 0,
		Box = 1,
	}
}
