using System.IO;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class StreamLength
    {
        public static long Invoke(Stream stream)
        {
            return stream.Length;
        }
    }
}
