using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for startInfo.FileName = fileName.
    /// </summary>
    internal static class SingletonHolder57
    {
        public static void SetFileName(ProcessStartInfo startInfo, string fileName)
        {
            startInfo.FileName = fileName;
        }
    }
}
