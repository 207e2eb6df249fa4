using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Path.GetExtension(path).
    /// </summary>
    internal static class GlyphMarker43
    {
        public static string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }
    }
}
