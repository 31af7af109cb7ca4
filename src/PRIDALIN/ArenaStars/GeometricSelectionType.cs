/*
 * Two selection shapes: Radial is 0 and Arena is 1.
 */
namespace PRIDALIN.ArenaStars
{
	public enum GeometricSelectionType
	{
		Radial,
		Arena
	}
}
