namespace Metadata
{
    /// <summary>
    /// An AssemblyRef row (II.22.5): version, flags, public key or token, name, culture and hash.
    /// </summary>
    internal struct ManifestRecord
    {
        public ushort MajorVersion;
        public ushort MinorVersion;
        public ushort BuildNumber;
        public ushort RevisionNumber;
        public uint Flags;
        public int PublicKeyOrToken;
        public int Name;
        public int Culture;
        public int HashValue;

        public ManifestRecord(ValueReader reader)
        {
            MajorVersion = reader.ReadUInt16();
            MinorVersion = reader.ReadUInt16();
            BuildNumber = reader.ReadUInt16();
            RevisionNumber = reader.ReadUInt16();
            Flags = reader.ReadUInt32();
            PublicKeyOrToken = reader.ReadHeapIndex();
            Name = reader.ReadInt32();
            Culture = reader.ReadInt32();
            HashValue = reader.ReadHeapIndex();
        }
    }
}
