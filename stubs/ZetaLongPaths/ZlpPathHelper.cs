// Stand-in for ZetaLongPaths (long-path file access; not served on NuGet for net48 here).
// Only the members the project calls, delegating to System.IO.
using System.IO;

namespace ZetaLongPaths
{
    public static class ZlpPathHelper
    {
        public static string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public static string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public static string GetDirectoryPathNameFromFilePath(string filePath)
        {
            return Path.GetDirectoryName(filePath);
        }

        public static string GetFileExtensionFromFilePath(string filePath)
        {
            return Path.GetExtension(filePath);
        }
    }
}
