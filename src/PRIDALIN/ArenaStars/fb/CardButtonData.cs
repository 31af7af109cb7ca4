// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// One team-fighter card button: its slot, card and cooldown.
/// </summary>
public struct CardButtonData : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static CardButtonData GetRootAsCardButtonData(ByteBuffer _bb) { return GetRootAsCardButtonData(_bb, new CardButtonData()); }
  /// <summary>
  /// The four bytes at the buffer's Position hold the offset to the root table, so the table starts
  /// at that offset plus Position. For example, with Position 0 and a stored 12, it begins at byte
  /// 12.
  /// </summary>
  public static CardButtonData GetRootAsCardButtonData(ByteBuffer _bb, CardButtonData obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public CardButtonData __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Slots 4, 6 and 8 are fields 0, 1 and 2 as AddSlotIndex, AddCardDefId and AddCooldown number
  /// them. A field left out of the buffer reads as zero.
  /// </summary>
  public sbyte SlotIndex { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetSbyte(o + __p.bb_pos) : (sbyte)0; } }
  public int CardDefId { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public float Cooldown { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetFloat(o + __p.bb_pos) : (float)0.0f; } }

  public static Offset<CardButtonData> CreateCardButtonData(FlatBufferBuilder builder,
      sbyte slotIndex = 0,
      int cardDefId = 0,
      float cooldown = 0.0f) {
    // The four-byte Cooldown and CardDefId go in before the one-byte SlotIndex to keep padding
    // small. The indices come from the Add methods, so this order changes only the layout.
    builder.StartObject(3);
    CardButtonData.AddCooldown(builder, cooldown);
    CardButtonData.AddCardDefId(builder, cardDefId);
    CardButtonData.AddSlotIndex(builder, slotIndex);
    return CardButtonData.EndCardButtonData(builder);
  }

  public static void StartCardButtonData(FlatBufferBuilder builder) { builder.StartObject(3); }
  public static void AddSlotIndex(FlatBufferBuilder builder, sbyte slotIndex) { builder.AddSbyte(0, slotIndex, 0); }
  public static void AddCardDefId(FlatBufferBuilder builder, int cardDefId) { builder.AddInt(1, cardDefId, 0); }
  public static void AddCooldown(FlatBufferBuilder builder, float cooldown) { builder.AddFloat(2, cooldown, 0.0f); }
  /// <summary>
  /// EndObject writes the vtable for the fields added since StartObject and returns the table's
  /// offset. The caller stores that offset in an enclosing table or finishes the buffer with it.
  /// </summary>
  public static Offset<CardButtonData> EndCardButtonData(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<CardButtonData>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
