using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.Write(text).
    /// </summary>
    internal static class StreamTextWriter
    {
        public static void Write(TextWriter writer, string text)
        {
            writer.Write(text);
        }
    }
}
