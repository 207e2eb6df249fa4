namespace Metadata
{
    /// <summary>
    /// A TypeSpec row (II.22.39): its signature.
    /// </summary>
    internal struct TypeSpecRow
    {
        public int Signature;

        public TypeSpecRow(ValueReader reader)
        {
            Signature = reader.ReadHeapIndex();
        }
    }
}
