/*
 * Byte lengths, four each, of a buffer's file identifier and size prefix.
 */
namespace FlatBuffers
{
    public static class FlatBufferConstants
    {
        public const int FileIdentifierLength = 4;
        public const int SizePrefixLength = 4;
    }
}
