using System.Globalization;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class CultureFactory
    {
        public static CultureInfo Call(string name)
        {
            return new CultureInfo(name);
        }
    }
}
