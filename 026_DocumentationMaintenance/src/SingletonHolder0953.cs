using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.StartsWith(value, comparison).
    /// </summary>
    internal static class SingletonHolder0953
    {
        public static bool StartsWith(string text, string value, StringComparison comparison)
        {
            return text.StartsWith(value, comparison);
        }
    }
}
