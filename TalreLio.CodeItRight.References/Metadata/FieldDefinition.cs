namespace Metadata
{
    /// <summary>
    /// A Field row (II.22.15): flags, name and signature.
    /// </summary>
    internal struct FieldDefinition
    {
        public ArchiveLevels Flags;
        public int NameIndex;
        public int SignatureIndex;

        public FieldDefinition(ValueReader reader)
        {
            Flags = (ArchiveLevels)reader.ReadUInt16();
            NameIndex = reader.ReadInt32();
            SignatureIndex = reader.ReadHeapIndex();
        }
    }
}
