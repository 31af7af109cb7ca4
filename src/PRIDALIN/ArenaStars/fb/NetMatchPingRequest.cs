// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using System;
using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Ping sent to each candidate match server, carrying the client's version string.
/// </summary>
public struct NetMatchPingRequest : IFlatbufferObject
{
  /// <summary>
  /// The view over a one-field table whose version string sits in slot 0.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static NetMatchPingRequest GetRootAsNetMatchPingRequest(ByteBuffer _bb) { return GetRootAsNetMatchPingRequest(_bb, new NetMatchPingRequest()); }
  /// <summary>
  /// The root table's position is the 32-bit offset at the buffer's Position plus that Position.
  /// </summary>
  public static NetMatchPingRequest GetRootAsNetMatchPingRequest(ByteBuffer _bb, NetMatchPingRequest obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public NetMatchPingRequest __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Follows the slot's offset to a length-prefixed UTF-8 string. Returns null when no version was
  /// written.
  /// </summary>
  public string ClientVersion { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  /// <summary>
  /// Returns the version's raw bytes without decoding them, or null when the field is absent.
  /// </summary>
  public ArraySegment<byte>? GetClientVersionBytes() { return __p.__vector_as_arraysegment(4); }

  /// <summary>
  /// clientVersionOffset must be created with builder.CreateString before this call. Passing the
  /// default StringOffset leaves the field out, so ClientVersion reads null.
  /// </summary>
  public static Offset<NetMatchPingRequest> CreateNetMatchPingRequest(FlatBufferBuilder builder,
      StringOffset clientVersionOffset = default(StringOffset)) {
    builder.StartObject(1);
    NetMatchPingRequest.AddClientVersion(builder, clientVersionOffset);
    return NetMatchPingRequest.EndNetMatchPingRequest(builder);
  }

  public static void StartNetMatchPingRequest(FlatBufferBuilder builder) { builder.StartObject(1); }
  /// <summary>
  /// Skips writing when the offset value is 0, which is the default.
  /// </summary>
  public static void AddClientVersion(FlatBufferBuilder builder, StringOffset clientVersionOffset) { builder.AddOffset(0, clientVersionOffset.Value, 0); }
  public static Offset<NetMatchPingRequest> EndNetMatchPingRequest(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NetMatchPingRequest>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
