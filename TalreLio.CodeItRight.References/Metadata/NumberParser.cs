using System.Globalization;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class NumberParser
    {
        public static int Call(string text)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
