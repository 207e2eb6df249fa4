namespace Metadata
{
    /// <summary>
    /// A TypeDef row (II.22.37): flags, name, namespace, base type and the first field and method.
    /// </summary>
    internal struct NodeTableEntry
    {
        public TypeFlags Flags;
        public int Name;
        public int NamespaceIndex;
        public int Extends;
        public int FieldList;
        public int MethodList;

        public NodeTableEntry(ValueReader reader)
        {
            Flags = (TypeFlags)reader.ReadUInt32();
            Name = reader.ReadInt32();
            NamespaceIndex = reader.ReadInt32();
            Extends = reader.ReadCodedIndex(64);
            FieldList = reader.ReadTableIndex(4);
            MethodList = reader.ReadTableIndex(6);
        }
    }
}
