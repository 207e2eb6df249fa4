using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Convert.ToInt32(value, provider).
    /// </summary>
    internal static class IntConverter
    {
        public static int ToInt32(string value, IFormatProvider provider)
        {
            return Convert.ToInt32(value, provider);
        }
    }
}
