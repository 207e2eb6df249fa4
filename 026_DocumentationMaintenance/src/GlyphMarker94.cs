using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new StringBuilder(value).
    /// </summary>
    internal static class GlyphMarker94
    {
        public static StringBuilder CreateBuilder(string value)
        {
            return new StringBuilder(value);
        }
    }
}
