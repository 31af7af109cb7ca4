/*
 * Roster sort keys: Mana 0, Rarity 1, Level 2; Count is 3.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eRosterSorting
	{
		Mana = 0,
		Rarity = 1,
		Level = 2,
		Count = 3,
	}
}
