// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Server's request for the client's credentials; no field is read by the client, which answers with a NetMatchChallengeResponse.
/// </summary>
public struct NetMatchChallengeRequest : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static NetMatchChallengeRequest GetRootAsNetMatchChallengeRequest(ByteBuffer _bb) { return GetRootAsNetMatchChallengeRequest(_bb, new NetMatchChallengeRequest()); }
  public static NetMatchChallengeRequest GetRootAsNetMatchChallengeRequest(ByteBuffer _bb, NetMatchChallengeRequest obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public NetMatchChallengeRequest __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }


  public static void StartNetMatchChallengeRequest(FlatBufferBuilder builder) { builder.StartObject(0); }
  public static Offset<NetMatchChallengeRequest> EndNetMatchChallengeRequest(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NetMatchChallengeRequest>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
