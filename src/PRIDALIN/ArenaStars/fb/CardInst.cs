// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// One card as sent in a match: definition id, level and upgrade progress.
/// </summary>
public struct CardInst : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static CardInst GetRootAsCardInst(ByteBuffer _bb) { return GetRootAsCardInst(_bb, new CardInst()); }
  /// <summary>
  /// The root table is found at the offset stored at the buffer's Position, plus Position itself.
  /// </summary>
  public static CardInst GetRootAsCardInst(ByteBuffer _bb, CardInst obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public CardInst __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Slots 4, 6 and 8 are field indices 0, 1 and 2. A card built with level 0 or progress 0 stores
  /// nothing for that field, because the builder drops values equal to their default unless it
  /// forces defaults. The getter still returns 0.
  /// </summary>
  public int CardDefId { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int Level { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int Progress { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

  public static Offset<CardInst> CreateCardInst(FlatBufferBuilder builder,
      int cardDefId = 0,
      int level = 0,
      int progress = 0) {
    // All three fields are four-byte ints, so the order of these calls changes only where each
    // value sits, not the table's size.
    builder.StartObject(3);
    CardInst.AddProgress(builder, progress);
    CardInst.AddLevel(builder, level);
    CardInst.AddCardDefId(builder, cardDefId);
    return CardInst.EndCardInst(builder);
  }

  public static void StartCardInst(FlatBufferBuilder builder) { builder.StartObject(3); }
  public static void AddCardDefId(FlatBufferBuilder builder, int cardDefId) { builder.AddInt(0, cardDefId, 0); }
  public static void AddLevel(FlatBufferBuilder builder, int level) { builder.AddInt(1, level, 0); }
  public static void AddProgress(FlatBufferBuilder builder, int progress) { builder.AddInt(2, progress, 0); }
  public static Offset<CardInst> EndCardInst(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<CardInst>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
