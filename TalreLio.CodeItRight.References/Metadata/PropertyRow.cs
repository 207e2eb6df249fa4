namespace Metadata
{
    /// <summary>
    /// A Property row (II.22.34): flags, name and signature.
    /// </summary>
    internal struct PropertyRow
    {
        public AccessorModifiers Flags;
        public int NameIndex;
        public int SignatureIndex;

        public PropertyRow(ValueReader reader)
        {
            Flags = (AccessorModifiers)reader.ReadUInt16();
            NameIndex = reader.ReadInt32();
            SignatureIndex = reader.ReadHeapIndex();
        }
    }
}
