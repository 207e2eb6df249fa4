using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new FileStream(path, mode, access, share).
    /// </summary>
    internal static class InstanceHolder0933
    {
        public static FileStream OpenFile(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return new FileStream(path, mode, access, share);
        }
    }
}
