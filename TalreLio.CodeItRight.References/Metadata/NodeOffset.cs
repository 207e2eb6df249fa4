namespace Metadata
{
    /// <summary>
    /// A Param row (II.22.33): flags, sequence number and name.
    /// </summary>
    internal struct NodeOffset
    {
        public MemberAttributes Flags;
        public ushort Sequence;
        public int NameIndex;

        public NodeOffset(ValueReader reader)
        {
            Flags = (MemberAttributes)reader.ReadUInt16();
            Sequence = reader.ReadUInt16();
            NameIndex = reader.ReadInt32();
        }
    }
}
