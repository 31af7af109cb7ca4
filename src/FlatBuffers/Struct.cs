/*
 * A mutable value pairing a ByteBuffer with an integer position bb_pos in it.
 */
namespace FlatBuffers
{
    public struct Struct
    {
        public int bb_pos;
        public ByteBuffer bb;
    }
}
