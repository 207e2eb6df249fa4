using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Directory.Delete(path, recursive).
    /// </summary>
    internal static class StaticHolder134
    {
        public static void DeleteDirectory(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }
    }
}
