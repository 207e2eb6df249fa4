using System.Drawing;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Color.FromArgb(red, green, blue).
    /// </summary>
    internal static class ColorFactory
    {
        public static Color FromRgb(int red, int green, int blue)
        {
            return Color.FromArgb(red, green, blue);
        }
    }
}
