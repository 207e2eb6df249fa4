using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for reader.ReadToEnd().
    /// </summary>
    internal static class Singleton003
    {
        public static string ReadToEnd(TextReader reader)
        {
            return reader.ReadToEnd();
        }
    }
}
