using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for startInfo.Arguments = arguments.
    /// </summary>
    internal static class GlyphMarker63
    {
        public static void SetArguments(ProcessStartInfo startInfo, string arguments)
        {
            startInfo.Arguments = arguments;
        }
    }
}
