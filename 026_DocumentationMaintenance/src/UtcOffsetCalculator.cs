using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for timeZone.GetUtcOffset(time).
    /// </summary>
    internal static class UtcOffsetCalculator
    {
        public static TimeSpan GetUtcOffset(TimeZone timeZone, DateTime time)
        {
            return timeZone.GetUtcOffset(time);
        }
    }
}
