namespace Metadata
{
    /// <summary>
    /// A TypeRef row (II.22.38): resolution scope, name and namespace.
    /// </summary>
    internal struct TypeRefRow
    {
        public int ResolutionScope;
        public int Name;
        public int Namespace;

        public TypeRefRow(ValueReader reader)
        {
            ResolutionScope = reader.ReadCodedIndex(68);
            Name = reader.ReadInt32();
            Namespace = reader.ReadInt32();
        }
    }
}
