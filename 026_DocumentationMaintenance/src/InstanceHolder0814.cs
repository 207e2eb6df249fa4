using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for date.ToString(format).
    /// </summary>
    internal static class InstanceHolder0814
    {
        public static string FormatDate(ref DateTime date, string format)
        {
            return date.ToString(format);
        }
    }
}
