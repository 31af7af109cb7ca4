// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// How many players the match server is searching with right now.
/// </summary>
public struct NetMatchNumSearchingUpdate : IFlatbufferObject
{
  /// <summary>
  /// The view over a one-field table whose count sits in slot 0 at vtable offset 4.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static NetMatchNumSearchingUpdate GetRootAsNetMatchNumSearchingUpdate(ByteBuffer _bb) { return GetRootAsNetMatchNumSearchingUpdate(_bb, new NetMatchNumSearchingUpdate()); }
  /// <summary>
  /// The root table's position is the 32-bit offset at the buffer's Position plus that Position.
  /// </summary>
  public static NetMatchNumSearchingUpdate GetRootAsNetMatchNumSearchingUpdate(ByteBuffer _bb, NetMatchNumSearchingUpdate obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public NetMatchNumSearchingUpdate __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// An absent field reads 0, the same as an explicit count of 0, because AddNumSearching drops the
  /// default.
  /// </summary>
  public uint NumSearching { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetUint(o + __p.bb_pos) : (uint)0; } }

  /// <summary>
  /// Builds the whole table in one call. No other table or vector may be open in the builder.
  /// </summary>
  public static Offset<NetMatchNumSearchingUpdate> CreateNetMatchNumSearchingUpdate(FlatBufferBuilder builder,
      uint numSearching = 0) {
    builder.StartObject(1);
    NetMatchNumSearchingUpdate.AddNumSearching(builder, numSearching);
    return NetMatchNumSearchingUpdate.EndNetMatchNumSearchingUpdate(builder);
  }

  public static void StartNetMatchNumSearchingUpdate(FlatBufferBuilder builder) { builder.StartObject(1); }
  /// <summary>
  /// A 4-byte unsigned slot. A value of 0 is not written unless ForceDefaults is set.
  /// </summary>
  public static void AddNumSearching(FlatBufferBuilder builder, uint numSearching) { builder.AddUint(0, numSearching, 0); }
  public static Offset<NetMatchNumSearchingUpdate> EndNetMatchNumSearchingUpdate(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NetMatchNumSearchingUpdate>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
