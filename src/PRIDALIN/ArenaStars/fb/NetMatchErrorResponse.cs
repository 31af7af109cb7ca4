// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Why the match server refused or dropped the connection; None when the code is absent.
/// </summary>
public struct NetMatchErrorResponse : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static NetMatchErrorResponse GetRootAsNetMatchErrorResponse(ByteBuffer _bb) { return GetRootAsNetMatchErrorResponse(_bb, new NetMatchErrorResponse()); }
  public static NetMatchErrorResponse GetRootAsNetMatchErrorResponse(ByteBuffer _bb, NetMatchErrorResponse obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public NetMatchErrorResponse __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public NMatchError Code { get { int o = __p.__offset(4); return o != 0 ? (NMatchError)__p.bb.GetUshort(o + __p.bb_pos) : NMatchError.None; } }

  public static Offset<NetMatchErrorResponse> CreateNetMatchErrorResponse(FlatBufferBuilder builder,
      NMatchError code = NMatchError.None) {
    builder.StartObject(1);
    NetMatchErrorResponse.AddCode(builder, code);
    return NetMatchErrorResponse.EndNetMatchErrorResponse(builder);
  }

  public static void StartNetMatchErrorResponse(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddCode(FlatBufferBuilder builder, NMatchError code) { builder.AddUshort(0, (ushort)code, 0); }
  public static Offset<NetMatchErrorResponse> EndNetMatchErrorResponse(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NetMatchErrorResponse>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
