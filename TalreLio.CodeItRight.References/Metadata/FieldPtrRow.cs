namespace Metadata
{
    /// <summary>
    /// A FieldPtr row (uncompressed tables only): the field it stands for.
    /// </summary>
    internal struct FieldPtrRow
    {
        public int Field;

        public FieldPtrRow(ValueReader reader)
        {
            Field = reader.ReadTableIndex(4);
        }
    }
}
