namespace Metadata
{
    /// <summary>
    /// A FieldMarshal row (II.22.17): the field or parameter and its marshalling descriptor.
    /// </summary>
    internal struct FieldMarshalRow
    {
        public int Parent;
        public int Blob;

        public FieldMarshalRow(ValueReader reader)
        {
            Parent = reader.ReadCodedIndex(69);
            Blob = reader.ReadHeapIndex();
        }
    }
}
