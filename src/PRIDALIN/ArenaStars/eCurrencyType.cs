/*
 * Currencies: soft is 0, hard is 1; None is -1, outside that range.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eCurrencyType
	{
		None = -1,
		SoftCurrency = 0,
		HardCurrency = 1,
	}
}
