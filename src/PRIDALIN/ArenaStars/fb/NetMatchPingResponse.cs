// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Answer to a ping; an absent Success reads false, which the client treats as a failed server.
/// </summary>
public struct NetMatchPingResponse : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static NetMatchPingResponse GetRootAsNetMatchPingResponse(ByteBuffer _bb) { return GetRootAsNetMatchPingResponse(_bb, new NetMatchPingResponse()); }
  public static NetMatchPingResponse GetRootAsNetMatchPingResponse(ByteBuffer _bb, NetMatchPingResponse obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public NetMatchPingResponse __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public bool Success { get { int o = __p.__offset(4); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  public static Offset<NetMatchPingResponse> CreateNetMatchPingResponse(FlatBufferBuilder builder,
      bool success = false) {
    builder.StartObject(1);
    NetMatchPingResponse.AddSuccess(builder, success);
    return NetMatchPingResponse.EndNetMatchPingResponse(builder);
  }

  public static void StartNetMatchPingResponse(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddSuccess(FlatBufferBuilder builder, bool success) { builder.AddBool(0, success, false); }
  public static Offset<NetMatchPingResponse> EndNetMatchPingResponse(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NetMatchPingResponse>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
