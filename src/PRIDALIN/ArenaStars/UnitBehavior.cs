namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A unit in play on a player's side, as the player is told of it.
	/// </summary>
	public class UnitBehavior
	{
	}
}
