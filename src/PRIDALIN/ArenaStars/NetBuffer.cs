/*
 * Wraps a FlatBuffers ByteBuffer with one cursor shared by byte-by-byte writes and reads, so
 * ResetCursor is needed between writing a sequence and reading it back.
 */
using FlatBuffers;

namespace PRIDALIN.ArenaStars
{
    public class NetBuffer
    {
        internal ByteBuffer byteBuffer;
        internal int cursorPosition = 0;

        /// <summary>
        /// Leaves the buffer null; set Data or Buffer before reading or writing.
        /// </summary>
        public NetBuffer()
        {
            cursorPosition = 0;
        }

        public NetBuffer(ByteBuffer buffer)
        {
            byteBuffer = buffer;
            cursorPosition = 0;
        }

        public NetBuffer(byte[] data)
        {
            cursorPosition = 0;
            byteBuffer = new ByteBuffer(data);
        }

        /// <summary>
        /// Replacing the buffer through Data or Buffer keeps the current cursor.
        /// </summary>
        public byte[] Data
        {
            get => byteBuffer.ToFullArray();
            set { byteBuffer = new ByteBuffer(value); }
        }

        public ByteBuffer Buffer
        {
            get => byteBuffer;
            set { byteBuffer = value; }
        }

        public void ResetCursor()
        {
            cursorPosition = 0;
        }

        public void WriteByte(byte value)
        {
            byteBuffer.PutByte(cursorPosition, value);
            cursorPosition++;
        }

        public void ReadByte(ref byte value)
        {
            value = byteBuffer.Get(cursorPosition);
            cursorPosition++;
        }
    }
}
