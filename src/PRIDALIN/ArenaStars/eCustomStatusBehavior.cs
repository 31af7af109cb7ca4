/*
 * Custom status behaviors: None 0, BouncerBlast 1, JoustAura 2.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eCustomStatusBehavior
	{
		None = 0,
		BouncerBlast = 1,
		JoustAura = 2
	}
}
