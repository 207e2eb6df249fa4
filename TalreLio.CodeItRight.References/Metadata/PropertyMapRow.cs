namespace Metadata
{
    /// <summary>
    /// A PropertyMap row (II.22.35): the type and its first property.
    /// </summary>
    internal struct PropertyMapRow
    {
        public int Parent;
        public int PropertyList;

        public PropertyMapRow(ValueReader reader)
        {
            Parent = reader.ReadTableIndex(2);
            PropertyList = reader.ReadTableIndex(23);
        }
    }
}
