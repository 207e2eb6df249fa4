namespace Metadata
{
    /// <summary>
    /// A MethodDef row (II.22.26): RVA, implementation flags, flags, name, signature and first parameter.
    /// </summary>
    internal struct NodeDescriptor
    {
        public uint Rva;
        public AccessOptions ImplFlags;
        public NodeKind Attributes;
        public int NameIndex;
        public int SignatureIndex;
        public int ParamList;

        public NodeDescriptor(ValueReader reader)
        {
            Rva = reader.ReadUInt32();
            ImplFlags = (AccessOptions)reader.ReadUInt16();
            Attributes = (NodeKind)reader.ReadUInt16();
            NameIndex = reader.ReadInt32();
            SignatureIndex = reader.ReadHeapIndex();
            ParamList = reader.ReadTableIndex(8);
        }
    }
}
