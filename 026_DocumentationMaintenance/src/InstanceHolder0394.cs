using System.Globalization;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.ToLower(culture).
    /// </summary>
    internal static class InstanceHolder0394
    {
        public static string ToLower(string text, CultureInfo culture)
        {
            return text.ToLower(culture);
        }
    }
}
