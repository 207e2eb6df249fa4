using System.Globalization;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: text in lower case for a culture.
    /// </summary>
    internal static class DefaultHolder06
    {
        public static string Transform(string text, CultureInfo culture)
        {
            return text.ToLower(culture);
        }
    }
}
