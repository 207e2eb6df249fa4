using System.Globalization;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for CultureInfo.CurrentCulture.
    /// </summary>
    internal static class CultureInfoProvider
    {
        public static CultureInfo GetCulture()
        {
            return CultureInfo.CurrentCulture;
        }

        public static CultureInfo GetCurrentCulture()
        {
            return CultureInfo.CurrentCulture;
        }

        public static CultureInfo Invoke()
        {
            return CultureInfo.CurrentCulture;
        }
    }
}
