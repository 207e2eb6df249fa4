using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Directory.CreateDirectory(path).
    /// </summary>
    internal static class DirectoryCreator
    {
        public static DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }
    }
}
