using System;

namespace DocComments
{
    /// <summary>
    /// Stands for zone.GetUtcOffset(time).
    /// </summary>
    internal static class InstanceHolder078
    {
        public static TimeSpan CallVirtual(TimeZone zone, DateTime time)
        {
            return zone.GetUtcOffset(time);
        }
    }
}
