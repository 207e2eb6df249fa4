namespace Metadata
{
    /// <summary>
    /// A FieldLayout row (II.22.16): offset and field.
    /// </summary>
    internal struct FieldLayoutRow
    {
        public uint Offset;
        public int Field;

        public FieldLayoutRow(ValueReader reader)
        {
            Offset = reader.ReadUInt32();
            Field = reader.ReadTableIndex(4);
        }
    }
}
