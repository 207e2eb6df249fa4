using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The temporary files of the help build.
    /// </summary>
    internal static class GhostDocIOService
    {
        public static string GetTempFileName()
        {
            return Path.GetTempFileName();
        }

        public static void DeleteTempFile(string path)
        {
            File.Delete(path);
        }
    }
}
