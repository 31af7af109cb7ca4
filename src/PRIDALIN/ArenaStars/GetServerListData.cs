/*
 * Serializable shapes for a server-list response: a list of matchmaking server address and port
 * pairs, plus static URL strings.
 */
using System;

namespace PRIDALIN.ArenaStars {
    [Serializable]
    public class ServerSettings {
        public string serverAddress;
        public ushort serverPort;
    }

    [Serializable]
    public class ServerData {
        /// <summary>
        /// Starts as an empty array, so a newly constructed instance holds no servers instead of
        /// null.
        /// </summary>
        public ServerSettings[] matchMakingServers = new ServerSettings[0];
        public string[] staticUrls = new string[0];
    }

    [Serializable]
    public class GetServerListResponse : BaseServerResponse {
        public ServerData serverData;
    }
}
