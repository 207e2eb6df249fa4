namespace Metadata
{
    /// <summary>
    /// A ClassLayout row (II.22.8): packing size, class size and the type.
    /// </summary>
    internal struct ClassLayoutRow
    {
        public ushort PackingSize;
        public uint ClassSize;
        public int Parent;

        public ClassLayoutRow(ValueReader reader)
        {
            PackingSize = reader.ReadUInt16();
            ClassSize = reader.ReadUInt32();
            Parent = reader.ReadTableIndex(2);
        }
    }
}
