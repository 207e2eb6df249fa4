using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for process.StartInfo = startInfo.
    /// </summary>
    internal static class SelfInstanceHolder008
    {
        public static void SetStartInfo(Process process, ProcessStartInfo startInfo)
        {
            process.StartInfo = startInfo;
        }
    }
}
