using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new StreamReader(stream).
    /// </summary>
    internal static class CommentThread
    {
        public static StreamReader CreateStreamReader(Stream stream)
        {
            return new StreamReader(stream);
        }
    }
}
