using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Convert.ToInt16(value).
    /// </summary>
    internal static class LinkChecker
    {
        public static short ToInt16(string value)
        {
            return Convert.ToInt16(value);
        }
    }
}
