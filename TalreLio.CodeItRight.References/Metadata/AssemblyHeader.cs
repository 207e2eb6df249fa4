namespace Metadata
{
    /// <summary>
    /// The Assembly row (II.22.2): hash algorithm, version, flags, public key, name and culture.
    /// </summary>
    internal struct AssemblyHeader
    {
        public uint HashAlgId;
        public ushort MajorVersion;
        public ushort MinorVersion;
        public ushort BuildNumber;
        public ushort RevisionNumber;
        public uint Flags;
        public int PublicKey;
        public int Name;
        public int Culture;

        public AssemblyHeader(ValueReader reader)
        {
            HashAlgId = reader.ReadUInt32();
            MajorVersion = reader.ReadUInt16();
            MinorVersion = reader.ReadUInt16();
            BuildNumber = reader.ReadUInt16();
            RevisionNumber = reader.ReadUInt16();
            Flags = reader.ReadUInt32();
            PublicKey = reader.ReadHeapIndex();
            Name = reader.ReadInt32();
            Culture = reader.ReadInt32();
        }
    }
}
