using System.Text.RegularExpressions;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder130
    {
        internal static bool Call(Regex regex, string input)
        {
            return regex.IsMatch(input);
        }
    }
}
