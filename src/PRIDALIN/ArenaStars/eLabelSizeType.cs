/*
 * Size presets: Size40 is 1, not 40, up to Size180 at 4.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eLabelSizeType
	{
		None = 0,
		Size40 = 1,
		Size60 = 2,
		Size80 = 3,
		Size180 = 4
	}
}
