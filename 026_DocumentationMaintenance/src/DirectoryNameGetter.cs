using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Path.GetDirectoryName(path).
    /// </summary>
    internal static class DirectoryNameGetter
    {
        public static string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public static string c9495450a44f85fef6ae7cb241984a67a(string path)
        {
            return Path.GetDirectoryName(path);
        }
    }
}
