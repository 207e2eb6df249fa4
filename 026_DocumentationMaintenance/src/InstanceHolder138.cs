using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for File.Delete(path).
    /// </summary>
    internal static class InstanceHolder138
    {
        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }
    }
}
