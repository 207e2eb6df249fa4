namespace Metadata
{
    /// <summary>
    /// The slot of a PE data directory entry (0 export table ... 14 CLI header, 15 reserved).
    /// </summary>
    internal enum EntryKind
    {
    }
}
