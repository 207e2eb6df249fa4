using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for date.AddDays(days).
    /// </summary>
    internal static class DateTimeAdder
    {
        public static DateTime AddDays(ref DateTime date, int days)
        {
            return date.AddDays(days);
        }
    }
}
