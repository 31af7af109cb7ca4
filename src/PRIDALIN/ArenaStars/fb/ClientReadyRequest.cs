// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Sent once the match scene has loaded; it has no fields.
/// </summary>
public struct ClientReadyRequest : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static ClientReadyRequest GetRootAsClientReadyRequest(ByteBuffer _bb) { return GetRootAsClientReadyRequest(_bb, new ClientReadyRequest()); }
  public static ClientReadyRequest GetRootAsClientReadyRequest(ByteBuffer _bb, ClientReadyRequest obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public ClientReadyRequest __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }


  public static void StartClientReadyRequest(FlatBufferBuilder builder) { builder.StartObject(0); }
  public static Offset<ClientReadyRequest> EndClientReadyRequest(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<ClientReadyRequest>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
