using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for long.Parse(value).
    /// </summary>
    internal static class LongParser
    {
        public static long Parse(string value)
        {
            return long.Parse(value);
        }
    }
}
