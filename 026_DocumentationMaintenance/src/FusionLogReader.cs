using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for exception.FileName.
    /// </summary>
    internal static class FusionLogReader
    {
        public static string GetFileName(FileNotFoundException exception)
        {
            return exception.FileName;
        }
    }
}
