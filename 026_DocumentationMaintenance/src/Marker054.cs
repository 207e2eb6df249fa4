using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Process.Start(startInfo).
    /// </summary>
    internal static class Marker054
    {
        public static Process StartProcess(ProcessStartInfo startInfo)
        {
            return Process.Start(startInfo);
        }
    }
}
