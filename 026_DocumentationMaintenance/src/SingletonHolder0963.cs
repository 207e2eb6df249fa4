using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Path.GetFileName(path).
    /// </summary>
    internal static class SingletonHolder0963
    {
        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public static string GetName(string path)
        {
            return Path.GetFileName(path);
        }

        public static string Convert(string path)
        {
            return Path.GetFileName(path);
        }
    }
}
