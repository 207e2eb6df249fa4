using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: comparing two strings.
    /// </summary>
    internal static class InstanceHolder23
    {
        public static bool AreEqual(string first, string second, StringComparison comparison)
        {
            return string.Equals(first, second, comparison);
        }
    }
}
