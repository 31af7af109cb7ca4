/*
 * Serializable message shapes for a game server: requests, an authenticated request adding player
 * id and token, a normal response, and a response flagging maintenance, load, session, version,
 * error or ban conditions.
 */
using System;

[Serializable]
public class BaseServerRequest
{
    public int requestId;
    public string version;
    public string function;

    /// <summary>
    /// NonSerialized keeps routing and callbacks in memory only, out of the serialized payload.
    /// </summary>
    [NonSerialized] public string url;
    [NonSerialized] public string endpoint;

    [NonSerialized] public Action<string> completeCallback;
    [NonSerialized] public Action<string> errorCallback;
}

[Serializable]
public class AuthenticatedServerRequest : BaseServerRequest
{
    public uint playerId;
    public string authToken;
}

[Serializable]
public class BaseServerResponse
{
    public bool success;
    public int serverTime;

    public int maintenanceStartUnixTime = -1;
    public int newVersionStartUnixTime = -1;

    public string newAuthToken = string.Empty;
}

[Serializable]
public class SpecialCaseServerResponse
{
    public bool inMaintenance;
    public bool highLoad;
    public bool invalidSession;
    public bool versionMismatch;
    public string currentServerVersion;
    public bool error;
    public bool localizedMessage;
    public string message;
    public bool banned;
    public int bannedPlayerId;
}
