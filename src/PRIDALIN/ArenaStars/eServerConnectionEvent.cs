/*
 * Server connection events, explicitly numbered from Connect 0 through VersionMismatch 5.
 */
namespace PRIDALIN.ArenaStars
{
	public enum eServerConnectionEvent
	{
		Connect = 0,
		Disconnect = 1,
		ConnectTimeout = 2,
		FailedToConnect = 3,
		LeftMatchMaking = 4,
		VersionMismatch = 5,
	}
}
