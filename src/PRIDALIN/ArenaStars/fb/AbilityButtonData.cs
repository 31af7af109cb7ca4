// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// One ability button: its slot, ability, cooldown and whether it can be used.
/// </summary>
public struct AbilityButtonData : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static AbilityButtonData GetRootAsAbilityButtonData(ByteBuffer _bb) { return GetRootAsAbilityButtonData(_bb, new AbilityButtonData()); }
  public static AbilityButtonData GetRootAsAbilityButtonData(ByteBuffer _bb, AbilityButtonData obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public AbilityButtonData __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Each getter asks the vtable for its slot, which is 4 plus twice the field index, so slots 4,
  /// 6, 8 and 10 are fields 0 to 3 as the Add methods number them. A zero answer means the field
  /// was never written, and its default comes back.
  /// </summary>
  public sbyte SlotIndex { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetSbyte(o + __p.bb_pos) : (sbyte)0; } }
  public int AbilityDefId { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public float Cooldown { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetFloat(o + __p.bb_pos) : (float)0.0f; } }
  public bool CanUse { get { int o = __p.__offset(10); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  /// <summary>
  /// Fields go in largest first: the four-byte Cooldown and AbilityDefId, then the one-byte CanUse
  /// and SlotIndex, which keeps padding down. A value equal to its default is left out unless the
  /// builder forces defaults, and the getters then return that same default.
  /// </summary>
  public static Offset<AbilityButtonData> CreateAbilityButtonData(FlatBufferBuilder builder,
      sbyte slotIndex = 0,
      int abilityDefId = 0,
      float cooldown = 0.0f,
      bool canUse = false) {
    // The count of 4 must cover every field index the Add calls use, 0 to 3 here; an index at or
    // past it is outside the object being built.
    builder.StartObject(4);
    AbilityButtonData.AddCooldown(builder, cooldown);
    AbilityButtonData.AddAbilityDefId(builder, abilityDefId);
    AbilityButtonData.AddCanUse(builder, canUse);
    AbilityButtonData.AddSlotIndex(builder, slotIndex);
    return AbilityButtonData.EndAbilityButtonData(builder);
  }

  public static void StartAbilityButtonData(FlatBufferBuilder builder) { builder.StartObject(4); }
  public static void AddSlotIndex(FlatBufferBuilder builder, sbyte slotIndex) { builder.AddSbyte(0, slotIndex, 0); }
  public static void AddAbilityDefId(FlatBufferBuilder builder, int abilityDefId) { builder.AddInt(1, abilityDefId, 0); }
  public static void AddCooldown(FlatBufferBuilder builder, float cooldown) { builder.AddFloat(2, cooldown, 0.0f); }
  public static void AddCanUse(FlatBufferBuilder builder, bool canUse) { builder.AddBool(3, canUse, false); }
  public static Offset<AbilityButtonData> EndAbilityButtonData(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<AbilityButtonData>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
