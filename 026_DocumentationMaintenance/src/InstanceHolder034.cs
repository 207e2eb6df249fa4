using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for writer.Flush().
    /// </summary>
    internal static class InstanceHolder034
    {
        public static void Flush(TextWriter writer)
        {
            writer.Flush();
        }
    }
}
