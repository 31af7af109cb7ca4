// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using System;
using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// The client's answer to NetMatchChallengeRequest: player id and auth token.
/// Slots 2..4 are always sent as defaults by the client; their names are not known from any caller.
/// </summary>
public struct NetMatchChallengeResponse : IFlatbufferObject
{
  /// <summary>
  /// The view over one response table. The accessors read slots at vtable offsets 4, 6, 8, 10 and
  /// 12 relative to the stored position.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static NetMatchChallengeResponse GetRootAsNetMatchChallengeResponse(ByteBuffer _bb) { return GetRootAsNetMatchChallengeResponse(_bb, new NetMatchChallengeResponse()); }
  /// <summary>
  /// The root table's position is the 32-bit offset read at the buffer's Position plus that
  /// Position.
  /// </summary>
  public static NetMatchChallengeResponse GetRootAsNetMatchChallengeResponse(ByteBuffer _bb, NetMatchChallengeResponse obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public NetMatchChallengeResponse __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// An absent slot 0 reads as 0, which is the same value as an explicit 0.
  /// </summary>
  public uint PlayerId { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetUint(o + __p.bb_pos) : (uint)0; } }
  /// <summary>
  /// Returns null when the token was not written. GetPlayerTokenBytes returns the same field's raw
  /// UTF-8 bytes without allocating a string.
  /// </summary>
  public string PlayerToken { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetPlayerTokenBytes() { return __p.__vector_as_arraysegment(6); }
  /// <summary>
  /// Any nonzero byte reads as true. An absent field reads as false.
  /// </summary>
  public bool IsGuest { get { int o = __p.__offset(8); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public string DeviceId { get { int o = __p.__offset(10); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetDeviceIdBytes() { return __p.__vector_as_arraysegment(10); }
  public uint Platform { get { int o = __p.__offset(12); return o != 0 ? __p.bb.GetUint(o + __p.bb_pos) : (uint)0; } }

  /// <summary>
  /// The token and device id strings must be created with this builder before this call. Fields are
  /// added widest first: the two uints and the two string offsets are 4 bytes each and go in before
  /// the 1-byte bool, which keeps padding inside the table small.
  /// </summary>
  public static Offset<NetMatchChallengeResponse> CreateNetMatchChallengeResponse(FlatBufferBuilder builder,
      uint playerId = 0,
      StringOffset playerTokenOffset = default(StringOffset),
      bool isGuest = false,
      StringOffset deviceIdOffset = default(StringOffset),
      uint platform = 0) {
    builder.StartObject(5);
    NetMatchChallengeResponse.AddPlatform(builder, platform);
    NetMatchChallengeResponse.AddDeviceId(builder, deviceIdOffset);
    NetMatchChallengeResponse.AddPlayerToken(builder, playerTokenOffset);
    NetMatchChallengeResponse.AddPlayerId(builder, playerId);
    NetMatchChallengeResponse.AddIsGuest(builder, isGuest);
    return NetMatchChallengeResponse.EndNetMatchChallengeResponse(builder);
  }

  public static void StartNetMatchChallengeResponse(FlatBufferBuilder builder) { builder.StartObject(5); }
  /// <summary>
  /// The builder skips a value equal to the default given here (0) unless ForceDefaults is set, so
  /// such a field reads back through the accessor's absent path with the same value.
  /// </summary>
  public static void AddPlayerId(FlatBufferBuilder builder, uint playerId) { builder.AddUint(0, playerId, 0); }
  public static void AddPlayerToken(FlatBufferBuilder builder, StringOffset playerTokenOffset) { builder.AddOffset(1, playerTokenOffset.Value, 0); }
  public static void AddIsGuest(FlatBufferBuilder builder, bool isGuest) { builder.AddBool(2, isGuest, false); }
  public static void AddDeviceId(FlatBufferBuilder builder, StringOffset deviceIdOffset) { builder.AddOffset(3, deviceIdOffset.Value, 0); }
  public static void AddPlatform(FlatBufferBuilder builder, uint platform) { builder.AddUint(4, platform, 0); }
  /// <summary>
  /// Closes the table opened by StartNetMatchChallengeResponse and returns its offset for Finish.
  /// </summary>
  public static Offset<NetMatchChallengeResponse> EndNetMatchChallengeResponse(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NetMatchChallengeResponse>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
