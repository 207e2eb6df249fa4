namespace Metadata
{
    /// <summary>
    /// A FieldRVA row (II.22.18): RVA and field.
    /// </summary>
    internal struct FieldRvaRow
    {
        public uint Rva;
        public int Field;

        public FieldRvaRow(ValueReader reader)
        {
            Rva = reader.ReadUInt32();
            Field = reader.ReadTableIndex(4);
        }
    }
}
