using System.Globalization;

namespace DocComments
{
    /// <summary>
    /// Stands for CultureInfo.InvariantCulture.
    /// </summary>
    internal static class Sable
    {
        public static CultureInfo Call()
        {
            return CultureInfo.InvariantCulture;
        }

        public static CultureInfo Invoke()
        {
            return CultureInfo.InvariantCulture;
        }
    }
}
