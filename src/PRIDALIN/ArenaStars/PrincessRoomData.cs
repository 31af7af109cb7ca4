namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The room a match is played in, as the join message describes it.
	/// </summary>
	public class PrincessRoomData
	{
		public uint arenaId;
	}
}
