namespace Metadata
{
    /// <summary>
    /// One data directory entry of the PE optional header, or a directory inside the CLI header:
    /// the relative virtual address and the size of the data.
    /// </summary>
    internal sealed class ContainerEntry
    {
        private EntryKind kind;
        private uint virtualAddress;
        private uint size;

        public ContainerEntry(BufferedByteStream stream, EntryKind kind)
        {
            this.kind = kind;
            virtualAddress = stream.ReadUInt32();
            size = stream.ReadUInt32();
        }

        public uint VirtualAddress()
        {
            return virtualAddress;
        }

        public uint Size()
        {
            return size;
        }
    }
}
