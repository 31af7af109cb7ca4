/*
 * Reads and writes a FlatBuffers table with no fields, so a built instance carries only its table
 * header and no data.
 */
namespace PRIDALIN.ArenaStars.fb
{

using global::System;
using global::FlatBuffers;

public struct NetMatchConnectionAccepted : IFlatbufferObject
{
  /// <summary>
  /// Holds the buffer and the absolute position of this table, set by __init.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static NetMatchConnectionAccepted GetRootAsNetMatchConnectionAccepted(ByteBuffer _bb) { return GetRootAsNetMatchConnectionAccepted(_bb, new NetMatchConnectionAccepted()); }
  /// <summary>
  /// The root table's offset is stored as an int at the buffer's current position and is relative
  /// to it, so adding Position gives the absolute table start.
  /// </summary>
  public static NetMatchConnectionAccepted GetRootAsNetMatchConnectionAccepted(ByteBuffer _bb, NetMatchConnectionAccepted obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public NetMatchConnectionAccepted __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Zero field slots must match EndObject.
  /// </summary>
  public static void StartNetMatchConnectionAccepted(FlatBufferBuilder builder) { builder.StartObject(0); }
  public static Offset<NetMatchConnectionAccepted> EndNetMatchConnectionAccepted(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<NetMatchConnectionAccepted>(o);
  }
}


}
