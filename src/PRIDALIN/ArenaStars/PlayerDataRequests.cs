/*
 * Serializable request and response types for the team endpoints; JsonUtility maps their public
 * field names to the JSON keys.
 */
using System;
using PRIDALIN;

namespace PRIDALIN.ArenaStars
{
	/////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class SetCurrentTeamRequest : AuthenticatedServerRequest
	{
		public int teamIndex;
	}

	/////////////////////////////////////////////////////////////
	[System.Serializable()]
	public class SaveTeamInstanceResponse : BaseServerResponse
	{
		public TeamInst team;
	}
}
