namespace Metadata
{
    /// <summary>
    /// A Constant row (II.22.9): element type, owner and value.
    /// </summary>
    internal struct ConstantRow
    {
        public byte Kind;
        public int Owner;
        public int Blob;

        public ConstantRow(ValueReader reader)
        {
            Kind = (byte)reader.ReadUInt16();
            Owner = reader.ReadCodedIndex(65);
            Blob = reader.ReadHeapIndex();
        }
    }
}
