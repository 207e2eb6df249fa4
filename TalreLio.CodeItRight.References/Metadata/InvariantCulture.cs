using System.Globalization;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class InvariantCulture
    {
        public static CultureInfo Call()
        {
            return CultureInfo.InvariantCulture;
        }
    }
}
