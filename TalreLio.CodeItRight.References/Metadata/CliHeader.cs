namespace Metadata
{
    /// <summary>
    /// The CLI header of a managed image (ECMA-335 II.25.3.3): where the metadata and the managed
    /// resources are, and the entry point token.
    /// </summary>
    internal sealed class CliHeader
    {
        private ContainerEntry metadata;
        private uint entryPointToken;
        private ContainerEntry resources;

        public CliHeader(BufferedByteStream stream)
        {
            stream.ReadUInt32();
            stream.ReadUInt16();
            stream.ReadUInt16();
            metadata = new ContainerEntry(stream, 0);
            stream.ReadUInt32();
            entryPointToken = stream.ReadUInt32();
            resources = new ContainerEntry(stream, 0);
        }

        public ContainerEntry Metadata()
        {
            return metadata;
        }

        public uint GetEntryPointToken()
        {
            return entryPointToken;
        }

        public ContainerEntry Resources()
        {
            return resources;
        }
    }
}
