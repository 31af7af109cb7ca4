// Stand-in for the FlatBuffers runtime: typed offsets handed back by the builder.
// Every value is counted from the end of the builder's buffer, as FlatBufferBuilder.Offset is.

namespace FlatBuffers
{
    /// <summary>
    /// Offset of a finished table (or inline struct) of type T.
    /// </summary>
    public struct Offset<T> where T : struct
    {
        public int Value;

        public Offset(int value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Offset of a string made by FlatBufferBuilder.CreateString.
    /// </summary>
    public struct StringOffset
    {
        public int Value;

        public StringOffset(int value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Offset of a vector closed by FlatBufferBuilder.EndVector.
    /// </summary>
    public struct VectorOffset
    {
        public int Value;

        public VectorOffset(int value)
        {
            Value = value;
        }
    }
}
