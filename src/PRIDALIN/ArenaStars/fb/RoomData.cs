// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Room settings sent with the game data.
/// </summary>
public struct RoomData : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static RoomData GetRootAsRoomData(ByteBuffer _bb) { return GetRootAsRoomData(_bb, new RoomData()); }
  public static RoomData GetRootAsRoomData(ByteBuffer _bb, RoomData obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public RoomData __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public ushort ArenaId { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetUshort(o + __p.bb_pos) : (ushort)0; } }

  public static Offset<RoomData> CreateRoomData(FlatBufferBuilder builder,
      ushort arenaId = 0) {
    builder.StartObject(1);
    RoomData.AddArenaId(builder, arenaId);
    return RoomData.EndRoomData(builder);
  }

  public static void StartRoomData(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddArenaId(FlatBufferBuilder builder, ushort arenaId) { builder.AddUshort(0, arenaId, 0); }
  public static Offset<RoomData> EndRoomData(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<RoomData>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
