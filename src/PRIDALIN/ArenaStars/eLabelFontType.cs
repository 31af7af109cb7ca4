/*
 * Label fonts: None is 0, then a base font and its timer variant.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eLabelFontType
	{
		None = 0,
		BerlinSansFBDemi = 1,
		BerlinSansFBDemi_Timer = 2
	}
}
