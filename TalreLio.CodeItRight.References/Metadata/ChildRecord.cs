namespace Metadata
{
    /// <summary>
    /// A CustomAttribute row (II.22.10): the member it is set on, its constructor and its value.
    /// </summary>
    internal struct ChildRecord
    {
        public int Parent;
        public int ConstructorToken;
        public int ValueIndex;

        public ChildRecord(ValueReader reader)
        {
            Parent = reader.ReadCodedIndex(81);
            ConstructorToken = reader.ReadCodedIndex(66);
            ValueIndex = reader.ReadHeapIndex();
        }
    }
}
