namespace Metadata
{
    /// <summary>
    /// A Module row (ECMA-335 II.22.30).
    /// </summary>
    internal struct ModuleRow
    {
        public ushort Generation;
        public int NameIndex;
        public int Mvid;
        public int EncId;
        public int EncBaseId;

        public ModuleRow(ValueReader reader)
        {
            Generation = reader.ReadUInt16();
            NameIndex = reader.ReadInt32();
            Mvid = reader.ReadGuidIndex();
            EncId = reader.ReadGuidIndex();
            EncBaseId = reader.ReadGuidIndex();
        }
    }
}
