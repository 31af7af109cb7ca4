// Stand-in for the FlatBuffers runtime's generic union accessor, written by hand.
//
// It lives in the game's assembly, not in stubs/FlatBuffers, because its constraint needs
// IFlatbufferObject (src/FlatBuffers/IFlatbufferObject.cs), which the runtime project cannot
// see. Table has no member named __union, so the generated call __p.__union<TTable>(o) binds to
// this extension method. It belongs beside IFlatbufferObject.cs in src/FlatBuffers/.

namespace FlatBuffers
{
    public static class TableUnionExtensions
    {
        /// <summary>
        /// Binds a TTable to the table that the union field at offset (relative to the table's
        /// bb_pos, as returned by __offset) points to. Nothing checks the union's type tag.
        /// </summary>
        public static TTable __union<TTable>(this Table table, int offset) where TTable : struct, IFlatbufferObject
        {
            TTable t = new TTable();
            t.__init(table.__indirect(offset + table.bb_pos), table.bb);
            return t;
        }
    }
}
