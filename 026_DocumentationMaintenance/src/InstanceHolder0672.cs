using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Directory.Exists(path).
    /// </summary>
    internal static class InstanceHolder0672
    {
        public static bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }
    }
}
