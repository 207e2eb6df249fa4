using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: comparing two strings.
    /// </summary>
    internal static class QuotaBucket
    {
        public static int Compare(string first, string second, StringComparison comparison)
        {
            return string.Compare(first, second, comparison);
        }
    }
}
