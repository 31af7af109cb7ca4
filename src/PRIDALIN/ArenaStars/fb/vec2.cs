// Written by hand in the shape flatc generates for this struct; the repo has no .fbs schema for it.

using global::FlatBuffers;

namespace PRIDALIN.ArenaStars.fb
{
using global::FlatBuffers;

/// <summary>
/// Two floats stored inline in the table that holds them (8 bytes, 4-byte aligned); GameInput
/// sends the ground click position as (x, z) in it.
/// </summary>
public struct vec2 : IFlatbufferObject
{
  private Struct __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public void __init(int _i, ByteBuffer _bb) { __p.bb_pos = _i; __p.bb = _bb; }
  public vec2 __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public float X { get { return __p.bb.GetFloat(__p.bb_pos + 0); } }
  public float Y { get { return __p.bb.GetFloat(__p.bb_pos + 4); } }

  /// <summary>
  /// Writes the struct at the builder's current position, so call it right before the Add that
  /// slots it, inside the table being built.
  /// </summary>
  public static Offset<vec2> Createvec2(FlatBufferBuilder builder, float X, float Y) {
    builder.Prep(4, 8);
    builder.PutFloat(Y);
    builder.PutFloat(X);
    return new Offset<vec2>(builder.Offset);
  }
}

} // namespace PRIDALIN.ArenaStars.fb
