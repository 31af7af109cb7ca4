/*
 * Reads and writes one game input record as a FlatBuffers table with five optional fields. Readers
 * attach to a buffer through GetRootAsGameInput or __assign, and each getter looks up its field's
 * vtable slot, returning a default when the field is absent. Writers call StartGameInput, then the
 * Add methods, then EndGameInput on the same builder.
 */
namespace PRIDALIN.ArenaStars.fb
{

using global::System;
using global::FlatBuffers;

public struct GameInput : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static GameInput GetRootAsGameInput(ByteBuffer _bb) { return GetRootAsGameInput(_bb, new GameInput()); }
  /// <summary>
  /// The int at Position is the table's offset relative to Position, so adding Position gives the
  /// absolute start, e.g. Position 0 holding 12 puts the table at 12.
  /// </summary>
  public static GameInput GetRootAsGameInput(ByteBuffer _bb, GameInput obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public GameInput __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// An absent field reads as None, the value 0 that AddInputType leaves out.
  /// </summary>
  public eGameInputType InputType { get { int o = __p.__offset(4); return o != 0 ? (eGameInputType)__p.bb.GetInt(o + __p.bb_pos) : eGameInputType.None; } }
  public int TeamFighterIndex { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int AbilityIndex { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  /// <summary>
  /// The vec2 is stored inline in the table, so it is read directly at the field position with no
  /// indirection.
  /// </summary>
  public vec2? ClickPos { get { int o = __p.__offset(10); return o != 0 ? (vec2?)(new vec2()).__assign(o + __p.bb_pos, __p.bb) : null; } }
  /// <summary>
  /// Stored as one byte, so any nonzero byte reads true.
  /// </summary>
  public bool ForceMove { get { int o = __p.__offset(12); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }

  /// <summary>
  /// The 5 slots match field indices 0 to 4 used by the Add methods.
  /// </summary>
  public static void StartGameInput(FlatBufferBuilder builder) { builder.StartObject(5); }
  public static void AddInputType(FlatBufferBuilder builder, eGameInputType inputType) { builder.AddInt(0, (int)inputType, 0); }
  public static void AddTeamFighterIndex(FlatBufferBuilder builder, int teamFighterIndex) { builder.AddInt(1, teamFighterIndex, 0); }
  public static void AddAbilityIndex(FlatBufferBuilder builder, int abilityIndex) { builder.AddInt(2, abilityIndex, 0); }
  public static void AddClickPos(FlatBufferBuilder builder, Offset<vec2> clickPosOffset) { builder.AddStruct(3, clickPosOffset.Value, 0); }
  public static void AddForceMove(FlatBufferBuilder builder, bool forceMove) { builder.AddBool(4, forceMove, false); }
  public static Offset<GameInput> EndGameInput(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<GameInput>(o);
  }
}


}
