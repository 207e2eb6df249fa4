using System.Text.RegularExpressions;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder058
    {
        internal static Regex Invoke(string pattern, RegexOptions options)
        {
            return new Regex(pattern, options);
        }
    }
}
