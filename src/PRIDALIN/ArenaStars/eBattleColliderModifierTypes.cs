/*
 * Collider modifiers: None is 0, AbsoluteChangeOverTime is 1.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eBattleColliderModifierTypes
	{
		None = 0,
		AbsoluteChangeOverTime = 1
	}
}
