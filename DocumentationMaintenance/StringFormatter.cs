using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.Format(provider, format, args).
    /// </summary>
    internal static class StringFormatter
    {
        public static string Format(IFormatProvider provider, string format, params object[] args)
        {
            return string.Format(provider, format, args);
        }
    }
}
