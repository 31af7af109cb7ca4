/*
 * Objects that __init binds to a position in a ByteBuffer, which they then expose.
 */
namespace FlatBuffers
{
    public interface IFlatbufferObject
    {
        void __init(int _i, ByteBuffer _bb);
        ByteBuffer ByteBuffer { get; }
    }
}
