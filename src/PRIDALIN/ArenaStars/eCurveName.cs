/*
 * Curve names; Linear at 0 is the only member.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eCurveName
	{
		Linear = 0,
	}
}
