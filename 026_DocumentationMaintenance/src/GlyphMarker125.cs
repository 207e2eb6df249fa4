using System.Globalization;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for CultureInfo.CurrentCulture.
    /// </summary>
    internal static class GlyphMarker125
    {
        public static CultureInfo GetCulture()
        {
            return CultureInfo.CurrentCulture;
        }
    }
}
