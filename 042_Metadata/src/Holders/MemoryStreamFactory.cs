using System.IO;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class MemoryStreamFactory
    {
        public static MemoryStream Call(byte[] buffer, int index, int count)
        {
            return new MemoryStream(buffer, index, count);
        }
    }
}
