using System;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder77
    {
        public static bool Invoke(string text, string value, StringComparison comparison)
        {
            return text.EndsWith(value, comparison);
        }
    }
}
