namespace Metadata
{
    /// <summary>
    /// An EventMap row (II.22.12): the type and its first event.
    /// </summary>
    internal struct EventMapRow
    {
        public int Parent;
        public int EventList;

        public EventMapRow(ValueReader reader)
        {
            Parent = reader.ReadTableIndex(2);
            EventList = reader.ReadTableIndex(20);
        }
    }
}
