// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Answer to a leave request; false means the player is still queued.
/// </summary>
public struct NetMatchLeaveMatchMakingResponse : IFlatbufferObject
{
  /// <summary>
  /// The view over a one-field table whose only slot is read at vtable offset 4.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static NetMatchLeaveMatchMakingResponse GetRootAsNetMatchLeaveMatchMakingResponse(ByteBuffer _bb) { return GetRootAsNetMatchLeaveMatchMakingResponse(_bb, new NetMatchLeaveMatchMakingResponse()); }
  /// <summary>
  /// The root table's position is the 32-bit offset at the buffer's Position plus that Position.
  /// </summary>
  public static NetMatchLeaveMatchMakingResponse GetRootAsNetMatchLeaveMatchMakingResponse(ByteBuffer _bb, NetMatchLeaveMatchMakingResponse obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public NetMatchLeaveMatchMakingResponse __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Reads false both when false was sent and when the field is absent. AddSuccess omits the
  /// default false, so a reader cannot tell the two apart.
  /// </summary>
  public bool Success { get { int o = __p.__offset(4); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  /// <summary>
  /// Starts, fills and ends the table in one call. No other table or vector may be open in the
  /// builder at that time.
  /// </summary>
  public static Offset<NetMatchLeaveMatchMakingResponse> CreateNetMatchLeaveMatchMakingResponse(FlatBufferBuilder builder,
      bool success = false) {
    builder.StartObject(1);
    NetMatchLeaveMatchMakingResponse.AddSuccess(builder, success);
    return NetMatchLeaveMatchMakingResponse.EndNetMatchLeaveMatchMakingResponse(builder);
  }

  public static void StartNetMatchLeaveMatchMakingResponse(FlatBufferBuilder builder) { builder.StartObject(1); }
  /// <summary>
  /// Writes slot 0 only when success differs from the default false, or when ForceDefaults is set.
  /// </summary>
  public static void AddSuccess(FlatBufferBuilder builder, bool success) { builder.AddBool(0, success, false); }
  public static Offset<NetMatchLeaveMatchMakingResponse> EndNetMatchLeaveMatchMakingResponse(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NetMatchLeaveMatchMakingResponse>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
