// Stand-in for the FlatBuffers runtime: the read side of a table, as generated code keeps it in
// its private __p field. bb_pos is the absolute index of the table's soffset to its vtable.
//
// There is no __union here: the generated NetMessageTable calls __p.__union<TTable>(o) with
// TTable : struct, IFlatbufferObject, and IFlatbufferObject lives in the game's assembly, which
// this project cannot see. The game's assembly provides it as an extension method instead
// (src/PRIDALIN/ArenaStars/fb/TableUnionExtensions.cs), built on __indirect below.

using System;

namespace FlatBuffers
{
    public struct Table
    {
        public int bb_pos;
        public ByteBuffer bb;

        /// <summary>
        /// Position of the field at vtableOffset (4 + 2 * slot) relative to bb_pos, or 0 when the
        /// vtable is too short to hold that slot or the slot is empty.
        /// </summary>
        public int __offset(int vtableOffset)
        {
            int vtable = bb_pos - bb.GetInt(bb_pos);
            return vtableOffset < bb.GetShort(vtable) ? (int)bb.GetShort(vtable + vtableOffset) : 0;
        }

        /// <summary>
        /// Follows the uoffset stored at the absolute index offset.
        /// </summary>
        public int __indirect(int offset)
        {
            return offset + bb.GetInt(offset);
        }

        /// <summary>
        /// offset is the absolute index of a uoffset to a string: a uint length, the UTF-8 bytes
        /// and a 0 that is not counted.
        /// </summary>
        public string __string(int offset)
        {
            offset += bb.GetInt(offset);
            int len = bb.GetInt(offset);
            return bb.GetStringUTF8(offset + 4, len);
        }

        /// <summary>
        /// Element count of the vector whose field is at offset (relative to bb_pos, as returned
        /// by __offset).
        /// </summary>
        public int __vector_len(int offset)
        {
            offset += bb_pos;
            offset += bb.GetInt(offset);
            return bb.GetInt(offset);
        }

        /// <summary>
        /// Absolute index of the first element of the vector whose field is at offset (relative
        /// to bb_pos).
        /// </summary>
        public int __vector(int offset)
        {
            offset += bb_pos;
            return offset + bb.GetInt(offset) + 4;
        }

        /// <summary>
        /// The bytes of a string or byte-vector field, sharing the buffer; null when the field at
        /// vtableOffset is absent.
        /// </summary>
        public ArraySegment<byte>? __vector_as_arraysegment(int vtableOffset)
        {
            int o = __offset(vtableOffset);
            if (o == 0)
                return null;
            int pos = __vector(o);
            int len = __vector_len(o);
            return bb.ToArraySegment(pos, len);
        }
    }
}
