using System.Globalization;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder057
    {
        internal static CultureInfo Call()
        {
            return CultureInfo.InvariantCulture;
        }
    }
}
