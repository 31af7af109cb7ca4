/*
 * Defines enums for message kinds, match errors, display and fog modes, debug and game inputs,
 * game states and player types. Several declare an explicit underlying type (ushort, byte, uint,
 * sbyte), which fixes how wide each value is when stored. Enums with explicit numbers keep their
 * codes if entries are reordered. The others take implicit values counting up from zero, so their
 * numbers depend on declaration order.
 */
namespace PRIDALIN.ArenaStars.fb {
  public enum DisplayType : ushort {
    GRAPH = 0,
    TEXT = 1
  }

  public enum NMatchError : ushort {
    None = 0,
    Ping = 1,
    Handshake = 2,
    Join = 3,
    VersionMismatch = 4,
    ServersDown = 5
  }

  /// <summary>
  /// A byte allows at most 256 codes, and the explicit values 0 to 31 do not shift if names are
  /// inserted.
  /// </summary>
  public enum NetMessageType : byte {
    NONE = 0,
    NetMatchErrorResponse = 1,
    NetMatchPingRequest = 2,
    NetMatchPingResponse = 3,
    NetMatchChallengeRequest = 4,
    NetMatchChallengeResponse = 5,
    NetMatchConnectionAccepted = 6,
    NetMatchMatchMakingCriteria = 7,
    NetMatchNumSearchingUpdate = 8,
    NetMatchStartAiMatchRequest = 9,
    NetMatchLeaveMatchMakingRequest = 10,
    NetMatchLeaveMatchMakingResponse = 11,
    KeyExchangeMatchServerKey = 12,
    KeyExchangeMultiServerKey = 13,
    NetMatchRoomReserveRequest = 14,
    NetMatchRoomReserveResponse = 15,
    NetMatchRoomReadyRequest = 16,
    NetMatchRoomReadyResponse = 17,
    NetMatchJoinReservedRoomRequest = 18,
    NetMatchJoinReservedRoomResponse = 19,
    NetMultiJoinRoomRequest = 20,
    NetMultiJoinRoomResponse = 21,
    NetMultiRejoinRoomRequest = 22,
    NetMultiRejoinRoomResponse = 23,
    NetMultiServerHeartbeat = 24,
    ClientReadyRequest = 25,
    GameInput = 26,
    GameUpdate = 27,
    GameResult = 28,
    GameDebug = 29,
    SummonTeamFighterResponse = 30,
    DebugDataMessage = 31
  }

  public enum UnityFogMode : uint {
    None = 0,
    Linear = 1,
    Exponential = 2,
    ExponentialSquared = 3
  }

  /// <summary>
  /// Values are implicit, from None at 0 to TestLog at 21, so inserting or reordering entries
  /// renumbers every later one.
  /// </summary>
  public enum eDebugInputType {
    None,
    AIDisabled,
    PrincessGodMode,
    EngineGodMode,
    TeamFighterGodMode,
    InfiniteMana,
    NoCoolDown,
    NoTimeLimit,
    NoKillLimit,
    KOPrincess,
    KOEngine,
    LevelUp,
    ChangeKOs,
    SummonTF,
    UseAbility,
    SummonAnyCard,
    DamageUnit,
    NoRespawning,
    ToggleBrainless,
    TeleportUnit,
    KOTroops,
    TestLog,
  }

  public enum eGameInputType {
    None,
    Click,
    SummonTeamFighter,
    UseAbility,
  }

  /// <summary>
  /// States run in declaration order from NotInitialized (0) to Ended (6).
  /// </summary>
  public enum eGameState {
    NotInitialized,
    LoadingMatch,
    PreMatch,
    Match,
    Overtime,
    PostMatch,
    Ended,
  }

  /// <summary>
  /// Backed by sbyte, so Unknown through AI occupy 0 to 3 in one signed byte.
  /// </summary>
  public enum ePlayerType : sbyte {
    Unknown,
    Player,
    SimClient,
    AI
  }
}
