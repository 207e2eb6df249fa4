// Stand-in for ZetaLongPaths (long-path file access; not served on NuGet for net48 here).
// Only the members the project calls, delegating to System.IO.
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpFileInfo
    {
        private readonly FileInfo info;

        public ZlpFileInfo(string path)
        {
            info = new FileInfo(path);
        }

        public string FullName
        {
            get { return info.FullName; }
        }
    }
}
