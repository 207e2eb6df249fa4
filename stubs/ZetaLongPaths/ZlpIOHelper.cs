// Stand-in for ZetaLongPaths (long-path file access; not served on NuGet for net48 here).
// Only the members the project calls, delegating to System.IO.
using System.IO;

namespace ZetaLongPaths
{
    public static class ZlpIOHelper
    {
        public static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }
    }
}
