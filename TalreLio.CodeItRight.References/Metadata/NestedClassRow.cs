namespace Metadata
{
    /// <summary>
    /// A NestedClass row (II.22.32): the nested type and the type enclosing it.
    /// </summary>
    internal struct NestedClassRow
    {
        public int Nested;
        public int Parent;

        public NestedClassRow(ValueReader reader)
        {
            Nested = reader.ReadTableIndex(2);
            Parent = reader.ReadTableIndex(2);
        }
    }
}
