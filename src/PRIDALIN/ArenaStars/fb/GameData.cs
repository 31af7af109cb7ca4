// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Everything the client needs to set up a match: the room and both players.
/// </summary>
public struct GameData : IFlatbufferObject
{
  /// <summary>
  /// Holds the buffer and this table's absolute position in it. Every accessor below reads its
  /// fields relative to that position.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static GameData GetRootAsGameData(ByteBuffer _bb) { return GetRootAsGameData(_bb, new GameData()); }
  /// <summary>
  /// Reads the 32-bit root offset stored at the buffer's current Position and adds Position to it.
  /// For example, a Position of 8 with 24 stored there gives a table at 32.
  /// </summary>
  public static GameData GetRootAsGameData(ByteBuffer _bb, GameData obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public GameData __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Slot 0 sits at vtable offset 4. __offset returns 0 when the field was never written, so a
  /// missing room gives null rather than an empty table.
  /// </summary>
  public RoomData? RoomData { get { int o = __p.__offset(4); return o != 0 ? (RoomData?)(new RoomData()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  /// <summary>
  /// Slot 1 is a vector of 4-byte offsets to PlayerData tables. Element j is read at the vector
  /// start plus j*4. j is not checked against the length, so callers keep it below
  /// PlayerDataLength.
  /// </summary>
  public PlayerData? PlayerData(int j) { int o = __p.__offset(6); return o != 0 ? (PlayerData?)(new PlayerData()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int PlayerDataLength { get { int o = __p.__offset(6); return o != 0 ? __p.__vector_len(o) : 0; } }

  /// <summary>
  /// Both child offsets must already be finished in the same builder, because strings, vectors and
  /// other tables cannot be built while a table is open.
  /// </summary>
  public static Offset<GameData> CreateGameData(FlatBufferBuilder builder,
      Offset<RoomData> roomDataOffset = default(Offset<RoomData>),
      VectorOffset playerDataOffset = default(VectorOffset)) {
    builder.StartObject(2);
    GameData.AddPlayerData(builder, playerDataOffset);
    GameData.AddRoomData(builder, roomDataOffset);
    return GameData.EndGameData(builder);
  }

  public static void StartGameData(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddRoomData(FlatBufferBuilder builder, Offset<RoomData> roomDataOffset) { builder.AddOffset(0, roomDataOffset.Value, 0); }
  public static void AddPlayerData(FlatBufferBuilder builder, VectorOffset playerDataOffset) { builder.AddOffset(1, playerDataOffset.Value, 0); }
  /// <summary>
  /// The builder writes from back to front, so elements are added from last to first and come out
  /// in array order. An empty array gives a zero-length vector.
  /// </summary>
  public static VectorOffset CreatePlayerDataVector(FlatBufferBuilder builder, Offset<PlayerData>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartPlayerDataVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  /// <summary>
  /// Closes the table opened by StartGameData and returns its offset, which can be passed to Finish
  /// or stored in another table.
  /// </summary>
  public static Offset<GameData> EndGameData(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<GameData>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
