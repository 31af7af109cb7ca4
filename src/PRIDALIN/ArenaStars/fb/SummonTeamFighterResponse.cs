// Written by hand in the shape flatc generates for this table; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Server's answer to a summon input; Index is the card button the summon came from.
/// </summary>
public struct SummonTeamFighterResponse : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static SummonTeamFighterResponse GetRootAsSummonTeamFighterResponse(ByteBuffer _bb) { return GetRootAsSummonTeamFighterResponse(_bb, new SummonTeamFighterResponse()); }
  public static SummonTeamFighterResponse GetRootAsSummonTeamFighterResponse(ByteBuffer _bb, SummonTeamFighterResponse obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public SummonTeamFighterResponse __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public int Index { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

  public static Offset<SummonTeamFighterResponse> CreateSummonTeamFighterResponse(FlatBufferBuilder builder,
      int index = 0) {
    builder.StartObject(1);
    SummonTeamFighterResponse.AddIndex(builder, index);
    return SummonTeamFighterResponse.EndSummonTeamFighterResponse(builder);
  }

  public static void StartSummonTeamFighterResponse(FlatBufferBuilder builder) { builder.StartObject(1); }
  public static void AddIndex(FlatBufferBuilder builder, int index) { builder.AddInt(0, index, 0); }
  public static Offset<SummonTeamFighterResponse> EndSummonTeamFighterResponse(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<SummonTeamFighterResponse>(o);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
