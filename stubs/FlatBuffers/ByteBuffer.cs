// Stand-in for the FlatBuffers runtime: a little-endian view over a byte array.
// Every Get/Put takes an absolute index into the array; Position only marks where the
// finished data starts (the root offset, or the size prefix) and is never moved by Get/Put.

using System;
using System.Buffers.Binary;
using System.Text;

namespace FlatBuffers
{
    public class ByteBuffer
    {
        private byte[] _buffer;
        private int _pos;

        public ByteBuffer(int size) : this(new byte[size]) { }

        public ByteBuffer(byte[] buffer) : this(buffer, 0) { }

        public ByteBuffer(byte[] buffer, int pos)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (pos < 0 || pos > buffer.Length)
                throw new ArgumentOutOfRangeException("pos");
            _buffer = buffer;
            _pos = pos;
        }

        /// <summary>
        /// Start of the readable data; GetRootAs* reads the root uoffset here.
        /// </summary>
        public int Position
        {
            get { return _pos; }
            set
            {
                if (value < 0 || value > _buffer.Length)
                    throw new ArgumentOutOfRangeException("value");
                _pos = value;
            }
        }

        /// <summary>
        /// Size of the whole backing array, not of the data after Position.
        /// </summary>
        public int Length { get { return _buffer.Length; } }

        public void Reset()
        {
            _pos = 0;
        }

        // The builder swaps in a bigger array when it grows; readers never see this.
        internal byte[] RawArray { get { return _buffer; } }

        /// <summary>
        /// Copy of len bytes from pos.
        /// </summary>
        public byte[] ToArray(int pos, int len)
        {
            CheckRange(pos, len);
            byte[] copy = new byte[len];
            Buffer.BlockCopy(_buffer, pos, copy, 0, len);
            return copy;
        }

        /// <summary>
        /// Copy of the bytes from Position to the end: the finished buffer.
        /// </summary>
        public byte[] ToSizedArray()
        {
            return ToArray(_pos, _buffer.Length - _pos);
        }

        /// <summary>
        /// Copy of the whole backing array, the unused front included.
        /// </summary>
        public byte[] ToFullArray()
        {
            return ToArray(0, _buffer.Length);
        }

        /// <summary>
        /// Shares the backing array; no copy.
        /// </summary>
        public ArraySegment<byte> ToArraySegment(int pos, int len)
        {
            CheckRange(pos, len);
            return new ArraySegment<byte>(_buffer, pos, len);
        }

        private void CheckRange(int pos, int len)
        {
            if (pos < 0 || len < 0 || pos > _buffer.Length - len)
                throw new ArgumentOutOfRangeException("pos", "range " + pos + "+" + len + " is outside a buffer of " + _buffer.Length + " bytes");
        }

        // ---- reads ----

        public byte Get(int index) { return _buffer[index]; }
        public byte GetByte(int index) { return _buffer[index]; }
        public sbyte GetSbyte(int index) { return unchecked((sbyte)_buffer[index]); }
        public short GetShort(int offset) { return BinaryPrimitives.ReadInt16LittleEndian(new ReadOnlySpan<byte>(_buffer, offset, 2)); }
        public ushort GetUshort(int offset) { return BinaryPrimitives.ReadUInt16LittleEndian(new ReadOnlySpan<byte>(_buffer, offset, 2)); }
        public int GetInt(int offset) { return BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(_buffer, offset, 4)); }
        public uint GetUint(int offset) { return BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(_buffer, offset, 4)); }
        public long GetLong(int offset) { return BinaryPrimitives.ReadInt64LittleEndian(new ReadOnlySpan<byte>(_buffer, offset, 8)); }
        public ulong GetUlong(int offset) { return BinaryPrimitives.ReadUInt64LittleEndian(new ReadOnlySpan<byte>(_buffer, offset, 8)); }
        public float GetFloat(int offset) { return BinaryPrimitives.ReadSingleLittleEndian(new ReadOnlySpan<byte>(_buffer, offset, 4)); }
        public double GetDouble(int offset) { return BinaryPrimitives.ReadDoubleLittleEndian(new ReadOnlySpan<byte>(_buffer, offset, 8)); }

        /// <summary>
        /// Decodes count UTF-8 bytes from startPos.
        /// </summary>
        public string GetStringUTF8(int startPos, int count)
        {
            CheckRange(startPos, count);
            return Encoding.UTF8.GetString(_buffer, startPos, count);
        }

        // ---- writes ----

        public void PutByte(int offset, byte value) { _buffer[offset] = value; }
        public void PutSbyte(int offset, sbyte value) { _buffer[offset] = unchecked((byte)value); }

        /// <summary>
        /// Writes value count times from offset.
        /// </summary>
        public void PutByte(int offset, byte value, int count)
        {
            CheckRange(offset, count);
            for (int i = 0; i < count; i++)
                _buffer[offset + i] = value;
        }

        public void PutShort(int offset, short value) { BinaryPrimitives.WriteInt16LittleEndian(new Span<byte>(_buffer, offset, 2), value); }
        public void PutUshort(int offset, ushort value) { BinaryPrimitives.WriteUInt16LittleEndian(new Span<byte>(_buffer, offset, 2), value); }
        public void PutInt(int offset, int value) { BinaryPrimitives.WriteInt32LittleEndian(new Span<byte>(_buffer, offset, 4), value); }
        public void PutUint(int offset, uint value) { BinaryPrimitives.WriteUInt32LittleEndian(new Span<byte>(_buffer, offset, 4), value); }
        public void PutLong(int offset, long value) { BinaryPrimitives.WriteInt64LittleEndian(new Span<byte>(_buffer, offset, 8), value); }
        public void PutUlong(int offset, ulong value) { BinaryPrimitives.WriteUInt64LittleEndian(new Span<byte>(_buffer, offset, 8), value); }
        public void PutFloat(int offset, float value) { BinaryPrimitives.WriteSingleLittleEndian(new Span<byte>(_buffer, offset, 4), value); }
        public void PutDouble(int offset, double value) { BinaryPrimitives.WriteDoubleLittleEndian(new Span<byte>(_buffer, offset, 8), value); }

        /// <summary>
        /// Copies all of data to offset.
        /// </summary>
        public void Put(int offset, byte[] data)
        {
            CheckRange(offset, data.Length);
            Buffer.BlockCopy(data, 0, _buffer, offset, data.Length);
        }
    }
}
