// Stand-in for ZetaLongPaths (long-path file access; not served on NuGet for net48 here).
// Only the members the project calls, delegating to System.IO.
using System;
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpDirectoryInfo
    {
        private readonly DirectoryInfo info;

        public ZlpDirectoryInfo(string path)
        {
            info = new DirectoryInfo(path);
        }

        public string FullName
        {
            get { return info.FullName; }
        }

        public ZlpFileInfo[] GetFiles()
        {
            return GetFiles("*", SearchOption.TopDirectoryOnly);
        }

        public ZlpFileInfo[] GetFiles(string pattern)
        {
            return GetFiles(pattern, SearchOption.TopDirectoryOnly);
        }

        public ZlpFileInfo[] GetFiles(SearchOption option)
        {
            return GetFiles("*", option);
        }

        public ZlpFileInfo[] GetFiles(string pattern, SearchOption option)
        {
            return Array.ConvertAll(info.GetFiles(pattern, option), f => new ZlpFileInfo(f.FullName));
        }

        public ZlpDirectoryInfo[] GetDirectories()
        {
            return GetDirectories("*", SearchOption.TopDirectoryOnly);
        }

        public ZlpDirectoryInfo[] GetDirectories(string pattern)
        {
            return GetDirectories(pattern, SearchOption.TopDirectoryOnly);
        }

        public ZlpDirectoryInfo[] GetDirectories(string pattern, SearchOption option)
        {
            return Array.ConvertAll(info.GetDirectories(pattern, option), d => new ZlpDirectoryInfo(d.FullName));
        }
    }
}
