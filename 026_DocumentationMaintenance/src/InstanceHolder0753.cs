using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for stream.SetLength(length).
    /// </summary>
    internal static class InstanceHolder0753
    {
        public static void SetLength(Stream stream, long length)
        {
            stream.SetLength(length);
        }
    }
}
