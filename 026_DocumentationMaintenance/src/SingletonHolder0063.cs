using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for startInfo.WindowStyle = style.
    /// </summary>
    internal static class SingletonHolder0063
    {
        public static void SetWindowStyle(ProcessStartInfo startInfo, ProcessWindowStyle style)
        {
            startInfo.WindowStyle = style;
        }
    }
}
