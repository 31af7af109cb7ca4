/*
 * Battle marker kinds, from None at 0 through Flying at 8.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eBattleMarkerType
	{
		None = 0,
		AttackedOurPrincess = 1,
		PrincessTarget = 2,
		Aggrod = 3,
		Taunted = 4,
		OnDeath = 5,
		MyMinion = 6,
		Transmuted = 7,
		Flying = 8
	}
}
