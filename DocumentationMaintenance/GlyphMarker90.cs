using System.Drawing;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for font.FontFamily.
    /// </summary>
    internal static class GlyphMarker90
    {
        public static FontFamily GetFamily(Font font)
        {
            return font.FontFamily;
        }
    }
}
