// Stand-in for the FlatBuffers runtime: writes the FlatBuffers binary format back to front.
//
// The buffer fills from its end toward its start; _space is the index of the first written
// byte, and every offset handed out (Offset, Offset<T>.Value, ...) counts bytes from the end of
// the buffer, so it stays valid when the buffer grows at the front. All scalars are
// little-endian. A table is an int32 soffset (table start minus vtable start) followed by its
// fields; its vtable is int16s: vtable size in bytes, object size in bytes, then one field
// offset from the table start per slot (0 = absent). Strings and vectors are an int32 element
// count followed by the elements; strings also get a trailing 0 that is not counted.

using System;
using System.Text;

namespace FlatBuffers
{
    public class FlatBufferBuilder
    {
        private const int MaxBufferSize = int.MaxValue / 2;

        private ByteBuffer _bb;
        private int _space;
        private int _minAlign = 1;

        // Slots of the table being built: each holds the Offset of its field, or 0 when unset.
        private int[] _vtable = new int[16];
        private int _vtableSize = -1;
        private int _objectStart;

        // Offsets of the vtables written so far, so equal ones are stored once.
        private int[] _vtables = new int[16];
        private int _numVtables;

        private int _vectorNumElems;

        public FlatBufferBuilder(int initialSize)
        {
            if (initialSize <= 0)
                throw new ArgumentOutOfRangeException("initialSize", "must be greater than zero");
            _bb = new ByteBuffer(new byte[initialSize]);
            _space = initialSize;
        }

        /// <summary>
        /// When true, Add* with a slot writes the value even when it equals the default.
        /// </summary>
        public bool ForceDefaults { get; set; }

        /// <summary>
        /// Bytes written so far, i.e. the offset of the next thing written.
        /// </summary>
        public int Offset { get { return _bb.Length - _space; } }

        /// <summary>
        /// The buffer being built; after Finish its Position is the start of the finished data.
        /// </summary>
        public ByteBuffer DataBuffer { get { return _bb; } }

        /// <summary>
        /// Empties the builder for reuse, keeping its buffer.
        /// </summary>
        public void Clear()
        {
            _space = _bb.Length;
            _bb.PutByte(0, 0, _bb.Length);
            _bb.Position = 0;
            _minAlign = 1;
            Array.Clear(_vtable, 0, _vtable.Length);
            _vtableSize = -1;
            _objectStart = 0;
            _numVtables = 0;
            _vectorNumElems = 0;
        }

        /// <summary>
        /// Copy of the finished data, from DataBuffer.Position to the end.
        /// </summary>
        public byte[] SizedByteArray()
        {
            return _bb.ToSizedArray();
        }

        // ---- space and alignment ----

        private void GrowBuffer()
        {
            byte[] old = _bb.RawArray;
            int oldSize = old.Length;
            if (oldSize >= MaxBufferSize)
                throw new InvalidOperationException("FlatBuffers: cannot grow the buffer beyond " + MaxBufferSize + " bytes.");
            int newSize = oldSize * 2;
            byte[] grown = new byte[newSize];
            // The written data is at the end of the old array and must stay at the end.
            Buffer.BlockCopy(old, 0, grown, newSize - oldSize, oldSize);
            _bb = new ByteBuffer(grown);
            _space += newSize - oldSize;
        }

        /// <summary>
        /// Writes byteSize zero bytes.
        /// </summary>
        public void Pad(int byteSize)
        {
            if (byteSize <= 0)
                return;
            _space -= byteSize;
            _bb.PutByte(_space, 0, byteSize);
        }

        /// <summary>
        /// Makes room for additionalBytes followed by a value of size bytes, zero-padding so that
        /// once the additionalBytes are written the value lands on a size-byte boundary (counted
        /// from the end of the buffer, which Finish aligns to the largest alignment used).
        /// </summary>
        public void Prep(int size, int additionalBytes)
        {
            if (size > _minAlign)
                _minAlign = size;
            int alignSize = (~(_bb.Length - _space + additionalBytes) + 1) & (size - 1);
            while (_space < alignSize + size + additionalBytes)
                GrowBuffer();
            Pad(alignSize);
        }

        // ---- raw puts: no alignment, the caller must have called Prep ----

        public void PutBool(bool x) { _space -= 1; _bb.PutByte(_space, (byte)(x ? 1 : 0)); }
        public void PutSbyte(sbyte x) { _space -= 1; _bb.PutSbyte(_space, x); }
        public void PutByte(byte x) { _space -= 1; _bb.PutByte(_space, x); }
        public void PutShort(short x) { _space -= 2; _bb.PutShort(_space, x); }
        public void PutUshort(ushort x) { _space -= 2; _bb.PutUshort(_space, x); }
        public void PutInt(int x) { _space -= 4; _bb.PutInt(_space, x); }
        public void PutUint(uint x) { _space -= 4; _bb.PutUint(_space, x); }
        public void PutLong(long x) { _space -= 8; _bb.PutLong(_space, x); }
        public void PutUlong(ulong x) { _space -= 8; _bb.PutUlong(_space, x); }
        public void PutFloat(float x) { _space -= 4; _bb.PutFloat(_space, x); }
        public void PutDouble(double x) { _space -= 8; _bb.PutDouble(_space, x); }

        // ---- aligned adds without a slot (vector elements, struct fields) ----

        public void AddBool(bool x) { Prep(1, 0); PutBool(x); }
        public void AddSbyte(sbyte x) { Prep(1, 0); PutSbyte(x); }
        public void AddByte(byte x) { Prep(1, 0); PutByte(x); }
        public void AddShort(short x) { Prep(2, 0); PutShort(x); }
        public void AddUshort(ushort x) { Prep(2, 0); PutUshort(x); }
        public void AddInt(int x) { Prep(4, 0); PutInt(x); }
        public void AddUint(uint x) { Prep(4, 0); PutUint(x); }
        public void AddLong(long x) { Prep(8, 0); PutLong(x); }
        public void AddUlong(ulong x) { Prep(8, 0); PutUlong(x); }
        public void AddFloat(float x) { Prep(4, 0); PutFloat(x); }
        public void AddDouble(double x) { Prep(8, 0); PutDouble(x); }

        /// <summary>
        /// Writes a uoffset to off, which must already be written: the stored value is the
        /// distance from the uoffset itself forward to the target.
        /// </summary>
        public void AddOffset(int off)
        {
            Prep(4, 0);
            if (off > Offset)
                throw new ArgumentException("FlatBuffers: the offset must point to something already written.", "off");
            off = Offset - off + 4;
            PutInt(off);
        }

        // ---- table fields: o is the slot index, d the schema default ----

        public void AddBool(int o, bool x, bool d) { if (ForceDefaults || x != d) { AddBool(x); Slot(o); } }
        public void AddSbyte(int o, sbyte x, sbyte d) { if (ForceDefaults || x != d) { AddSbyte(x); Slot(o); } }
        public void AddByte(int o, byte x, byte d) { if (ForceDefaults || x != d) { AddByte(x); Slot(o); } }
        public void AddShort(int o, short x, short d) { if (ForceDefaults || x != d) { AddShort(x); Slot(o); } }
        public void AddUshort(int o, ushort x, ushort d) { if (ForceDefaults || x != d) { AddUshort(x); Slot(o); } }
        public void AddInt(int o, int x, int d) { if (ForceDefaults || x != d) { AddInt(x); Slot(o); } }
        public void AddUint(int o, uint x, uint d) { if (ForceDefaults || x != d) { AddUint(x); Slot(o); } }
        public void AddLong(int o, long x, long d) { if (ForceDefaults || x != d) { AddLong(x); Slot(o); } }
        public void AddUlong(int o, ulong x, ulong d) { if (ForceDefaults || x != d) { AddUlong(x); Slot(o); } }
        public void AddFloat(int o, float x, double d) { if (ForceDefaults || x != d) { AddFloat(x); Slot(o); } }
        public void AddDouble(int o, double x, double d) { if (ForceDefaults || x != d) { AddDouble(x); Slot(o); } }

        /// <summary>
        /// Slots a uoffset to a table, string or vector; x == d (normally 0, "not built") leaves
        /// the field out even with ForceDefaults, since 0 is not a valid offset.
        /// </summary>
        public void AddOffset(int o, int x, int d) { if (x != d) { AddOffset(x); Slot(o); } }

        /// <summary>
        /// Slots a struct stored inline in the table; it must have been written just before this
        /// call, between StartObject and EndObject.
        /// </summary>
        public void AddStruct(int o, int x, int d)
        {
            if (x != d)
            {
                if (x != Offset)
                    throw new InvalidOperationException("FlatBuffers: a struct must be serialized inline, right before it is added.");
                Slot(o);
            }
        }

        /// <summary>
        /// Records that the value just written is the field of slot voffset.
        /// </summary>
        public void Slot(int voffset)
        {
            if (_vtableSize < 0)
                throw new InvalidOperationException("FlatBuffers: a field can only be added between StartObject and EndObject.");
            if (voffset < 0 || voffset >= _vtableSize)
                throw new ArgumentOutOfRangeException("voffset", "slot " + voffset + " is outside a table of " + _vtableSize + " fields");
            _vtable[voffset] = Offset;
        }

        // ---- tables ----

        private void NotNested(string what)
        {
            if (_vtableSize >= 0)
                throw new InvalidOperationException("FlatBuffers: " + what + " cannot be called while a table is being built; build it before StartObject.");
        }

        public void StartObject(int numfields)
        {
            if (numfields < 0)
                throw new ArgumentOutOfRangeException("numfields");
            NotNested("StartObject");
            if (_vtable.Length < numfields)
                _vtable = new int[numfields];
            Array.Clear(_vtable, 0, numfields);
            _vtableSize = numfields;
            _objectStart = Offset;
        }

        /// <summary>
        /// Writes the table's soffset and its vtable (or reuses an equal vtable written earlier)
        /// and returns the table's offset.
        /// </summary>
        public int EndObject()
        {
            if (_vtableSize < 0)
                throw new InvalidOperationException("FlatBuffers: EndObject called without StartObject.");

            // Placeholder for the soffset to the vtable; this is where the table starts.
            AddInt(0);
            int objectOffset = Offset;

            // Trailing empty slots are left out of the vtable; readers treat them as absent.
            int used = _vtableSize;
            while (used > 0 && _vtable[used - 1] == 0)
                used--;

            for (int i = used - 1; i >= 0; i--)
            {
                short fieldOffset = (short)(_vtable[i] != 0 ? objectOffset - _vtable[i] : 0);
                AddShort(fieldOffset);
            }
            const int vtableMetadataFields = 2;
            AddShort((short)(objectOffset - _objectStart));
            AddShort((short)((used + vtableMetadataFields) * sizeof(short)));

            int vtableOffset = Offset;
            int existing = FindEqualVtable(_space);
            if (existing != 0)
            {
                // Drop the vtable just written and point at the earlier copy.
                _space = _bb.Length - objectOffset;
                vtableOffset = existing;
            }
            else
            {
                if (_numVtables == _vtables.Length)
                    Array.Resize(ref _vtables, _numVtables * 2);
                _vtables[_numVtables++] = vtableOffset;
            }

            // soffset = table start - vtable start; negative when the vtable sits after the table.
            _bb.PutInt(_bb.Length - objectOffset, vtableOffset - objectOffset);

            _vtableSize = -1;
            return objectOffset;
        }

        private int FindEqualVtable(int newVtablePos)
        {
            short newLength = _bb.GetShort(newVtablePos);
            for (int i = 0; i < _numVtables; i++)
            {
                int otherPos = _bb.Length - _vtables[i];
                if (_bb.GetShort(otherPos) != newLength)
                    continue;
                bool same = true;
                for (int b = 2; b < newLength && same; b += 2)
                    same = _bb.GetShort(otherPos + b) == _bb.GetShort(newVtablePos + b);
                if (same)
                    return _vtables[i];
            }
            return 0;
        }

        // ---- vectors and strings ----

        /// <summary>
        /// Starts a vector of count elements of elemSize bytes each, aligned to alignment; add the
        /// elements last to first, then call EndVector.
        /// </summary>
        public void StartVector(int elemSize, int count, int alignment)
        {
            NotNested("StartVector");
            _vectorNumElems = count;
            Prep(sizeof(int), elemSize * count);
            Prep(alignment, elemSize * count);
        }

        /// <summary>
        /// Writes the element count in front of the elements.
        /// </summary>
        public VectorOffset EndVector()
        {
            PutInt(_vectorNumElems);
            return new VectorOffset(Offset);
        }

        /// <summary>
        /// Writes s as UTF-8 with an int32 byte count in front and a 0 byte after.
        /// </summary>
        public StringOffset CreateString(string s)
        {
            if (s == null)
                return new StringOffset(0);
            NotNested("CreateString");
            byte[] utf8 = Encoding.UTF8.GetBytes(s);
            Prep(sizeof(int), utf8.Length + 1);
            PutByte(0);
            _space -= utf8.Length;
            _bb.Put(_space, utf8);
            PutInt(utf8.Length);
            return new StringOffset(Offset);
        }

        // ---- finishing ----

        /// <summary>
        /// Writes the root uoffset in front of everything and sets DataBuffer.Position to it.
        /// </summary>
        public void Finish(int rootTable)
        {
            Finish(rootTable, false);
        }

        /// <summary>
        /// Like Finish, with an int32 in front of the root uoffset giving the number of bytes
        /// that follow it.
        /// </summary>
        public void FinishSizePrefixed(int rootTable)
        {
            Finish(rootTable, true);
        }

        private void Finish(int rootTable, bool sizePrefix)
        {
            NotNested("Finish");
            Prep(_minAlign, sizeof(int) + (sizePrefix ? sizeof(int) : 0));
            AddOffset(rootTable);
            if (sizePrefix)
                AddInt(Offset);
            _bb.Position = _space;
        }
    }
}
