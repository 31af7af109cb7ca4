/*
 * Connection states Disconnected 0 to Disconnecting 5; Unknown is -1.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eServerConnectionState
	{
		Unknown = -1,
		Disconnected = 0,
		Connecting = 1,
		ConnectionRequest = 2,
		ChallengeResponse = 3,
		Connected = 4,
		Disconnecting = 5,
	}
}
