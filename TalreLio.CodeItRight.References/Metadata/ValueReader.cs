namespace Metadata
{
    /// <summary>
    /// Reads the columns of a metadata table row (MetadataTables): fixed-size values, heap indexes
    /// (2 or 4 bytes as the heap sizes say), table indexes and coded indexes (returned as tokens).
    /// </summary>
    internal interface ValueReader
    {
        ushort ReadUInt16();
        uint ReadUInt32();
        int ReadInt32();
        int ReadGuidIndex();
        int ReadHeapIndex();
        int ReadTableIndex(int table);
        int ReadCodedIndex(int kind);
    }
}
