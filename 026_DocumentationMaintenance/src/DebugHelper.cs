using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Debug.WriteLine(message).
    /// </summary>
    internal static class DebugHelper
    {
        public static void WriteLine(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
