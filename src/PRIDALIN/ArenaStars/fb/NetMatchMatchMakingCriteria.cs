// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using System;
using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Puts the client in the matchmaking queue for the named room.
/// </summary>
public struct NetMatchMatchMakingCriteria : IFlatbufferObject
{
  /// <summary>
  /// The view over a one-field table holding the room name string in slot 0.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static NetMatchMatchMakingCriteria GetRootAsNetMatchMatchMakingCriteria(ByteBuffer _bb) { return GetRootAsNetMatchMatchMakingCriteria(_bb, new NetMatchMatchMakingCriteria()); }
  public static NetMatchMatchMakingCriteria GetRootAsNetMatchMatchMakingCriteria(ByteBuffer _bb, NetMatchMatchMakingCriteria obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public NetMatchMatchMakingCriteria __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Follows the slot's offset to a length-prefixed UTF-8 string. Returns null when the name was
  /// never written.
  /// </summary>
  public string RoomName { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  /// <summary>
  /// Returns the name's raw bytes, or null when the field is absent, without building a string.
  /// </summary>
  public ArraySegment<byte>? GetRoomNameBytes() { return __p.__vector_as_arraysegment(4); }

  /// <summary>
  /// roomNameOffset must come from builder.CreateString before this call. A default StringOffset
  /// has value 0, which AddOffset treats as the default and skips, so RoomName later reads null.
  /// </summary>
  public static Offset<NetMatchMatchMakingCriteria> CreateNetMatchMatchMakingCriteria(FlatBufferBuilder builder,
      StringOffset roomNameOffset = default(StringOffset)) {
    builder.StartObject(1);
    NetMatchMatchMakingCriteria.AddRoomName(builder, roomNameOffset);
    return NetMatchMatchMakingCriteria.EndNetMatchMatchMakingCriteria(builder);
  }

  public static void StartNetMatchMatchMakingCriteria(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddRoomName(FlatBufferBuilder builder, StringOffset roomNameOffset) { builder.AddOffset(0, roomNameOffset.Value, 0); }
  /// <summary>
  /// Closes the table opened by StartNetMatchMatchMakingCriteria and returns its offset for Finish.
  /// </summary>
  public static Offset<NetMatchMatchMakingCriteria> EndNetMatchMatchMakingCriteria(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NetMatchMatchMakingCriteria>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
