namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// How the game talks to the match servers. ArenaStars.ConnectToServer passes the value to
	/// TTServerConnection.ConnectToBestServer as its channel count, so a multiplayer match uses
	/// one channel, as the connection states connect with.
	/// </summary>
	public enum NetworkingMode
	{
		MultiPlayer = 1,
	}
}
