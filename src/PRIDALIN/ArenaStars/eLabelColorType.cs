/*
 * Label color presets with explicit values, None 0 through VisitedLink 13, following declared
 * order.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eLabelColorType
	{
		None = 0,
		White = 1,
		NotEnoughManaColor = 2,
		MaxManaColor = 3,
		Red = 4,
		PrincessPurple = 5,
		RoyalYellow = 6,
		HurryUpHue = 7,
		LightBlue = 8,
		EnemyNameMagenta = 9,
		DisabledTextGrey = 10,
		UpgradeGreen = 11,
		UnvisitedLink = 12,
		VisitedLink = 13
	}
}
