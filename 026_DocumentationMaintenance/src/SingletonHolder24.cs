using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for File.Exists(path).
    /// </summary>
    internal static class SingletonHolder24
    {
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        public static bool Evaluate(string path)
        {
            return File.Exists(path);
        }
    }
}
