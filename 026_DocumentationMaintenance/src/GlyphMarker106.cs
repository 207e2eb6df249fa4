using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for assembly.Location.
    /// </summary>
    internal static class GlyphMarker106
    {
        public static string GetFilePath(Assembly assembly)
        {
            return assembly.Location;
        }
    }
}
