namespace Metadata
{
    /// <summary>
    /// A File row (II.22.19): flags, name and hash.
    /// </summary>
    internal struct MetadataRecord
    {
        public uint Flags;
        public int NameIndex;
        public int HashValue;

        public MetadataRecord(ValueReader reader)
        {
            Flags = reader.ReadUInt32();
            NameIndex = reader.ReadInt32();
            HashValue = reader.ReadHeapIndex();
        }
    }
}
