namespace Metadata
{
    /// <summary>
    /// A MethodPtr row (uncompressed tables only): the method it stands for.
    /// </summary>
    internal struct MethodPtrRow
    {
        public int Method;

        public MethodPtrRow(ValueReader reader)
        {
            Method = reader.ReadTableIndex(6);
        }
    }
}
