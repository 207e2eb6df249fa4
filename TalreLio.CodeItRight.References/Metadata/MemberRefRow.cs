namespace Metadata
{
    /// <summary>
    /// A MemberRef row (II.22.25): parent, name and signature.
    /// </summary>
    internal struct MemberRefRow
    {
        public int ClassToken;
        public int Name;
        public int Signature;

        public MemberRefRow(ValueReader reader)
        {
            ClassToken = reader.ReadCodedIndex(71);
            Name = reader.ReadInt32();
            Signature = reader.ReadHeapIndex();
        }
    }
}
