using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for TimeZone.CurrentTimeZone.
    /// </summary>
    internal static class TimeZoneProvider
    {
        public static TimeZone GetCurrent()
        {
            return TimeZone.CurrentTimeZone;
        }
    }
}
