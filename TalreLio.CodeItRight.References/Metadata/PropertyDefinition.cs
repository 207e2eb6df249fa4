namespace Metadata
{
    /// <summary>
    /// An Event row (II.22.13): flags, name and handler type.
    /// </summary>
    internal struct PropertyDefinition
    {
        public PropertyFlags Flags;
        public int NameIndex;
        public int TypeIndex;

        public PropertyDefinition(ValueReader reader)
        {
            Flags = (PropertyFlags)reader.ReadUInt16();
            NameIndex = reader.ReadInt32();
            TypeIndex = reader.ReadCodedIndex(64);
        }
    }
}
