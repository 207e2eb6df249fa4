using System.Globalization;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.ToUpper(culture).
    /// </summary>
    internal static class IronCanvas
    {
        public static string ToUpper(string text, CultureInfo culture)
        {
            return text.ToUpper(culture);
        }
    }
}
