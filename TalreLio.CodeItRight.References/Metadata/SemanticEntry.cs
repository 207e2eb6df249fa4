namespace Metadata
{
    /// <summary>
    /// A MethodSemantics row (II.22.28): the role, the method and the event or property.
    /// </summary>
    internal struct SemanticEntry
    {
        public PropertySemantics Semantics;
        public int MethodIndex;
        public int Association;

        public SemanticEntry(ValueReader reader)
        {
            Semantics = (PropertySemantics)reader.ReadUInt16();
            MethodIndex = reader.ReadTableIndex(6);
            Association = reader.ReadCodedIndex(67);
        }
    }
}
