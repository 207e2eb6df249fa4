using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class TextComparer
    {
        public static bool Invoke(string first, string second, StringComparison comparison)
        {
            return string.Equals(first, second, comparison);
        }
    }
}
