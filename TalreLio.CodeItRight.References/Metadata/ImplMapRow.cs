namespace Metadata
{
    /// <summary>
    /// An ImplMap row (II.22.22): flags, forwarded member, import name and scope.
    /// </summary>
    internal struct ImplMapRow
    {
        public ushort Flags;
        public int MemberForwarded;
        public int ImportName;
        public int ImportScope;

        public ImplMapRow(ValueReader reader)
        {
            Flags = reader.ReadUInt16();
            MemberForwarded = reader.ReadCodedIndex(73);
            ImportName = reader.ReadInt32();
            ImportScope = reader.ReadTableIndex(26);
        }
    }
}
