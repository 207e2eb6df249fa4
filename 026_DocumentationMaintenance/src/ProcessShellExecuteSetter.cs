using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for startInfo.UseShellExecute = value.
    /// </summary>
    internal static class ProcessShellExecuteSetter
    {
        public static void SetUseShellExecute(ProcessStartInfo startInfo, bool value)
        {
            startInfo.UseShellExecute = value;
        }

        public static void Set(ProcessStartInfo startInfo, bool value)
        {
            startInfo.UseShellExecute = value;
        }
    }
}
