/*
 * Player info slots: This is 0, then Mana through LastPrincessPosition at 1–5.
 */
namespace PRIDALIN.ArenaStars
{
	public enum ePlayerInfoVariableMap
	{
		This = 0,
		Mana = 1,
		Team = 2,
		Level = 3,
		Experience = 4,
		LastPrincessPosition = 5,
	}
}
