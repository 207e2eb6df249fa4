using System.Globalization;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder003
    {
        internal static string Call(CultureInfo culture, string format, object[] args)
        {
            return string.Format(culture, format, args);
        }
    }
}
