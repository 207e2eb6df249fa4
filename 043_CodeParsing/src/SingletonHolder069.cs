using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a string ends with a value.
    /// </summary>
    internal static class SingletonHolder069
    {
        public static bool Invoke(string text, string value, StringComparison comparison)
        {
            return text.EndsWith(value, comparison);
        }
    }
}
