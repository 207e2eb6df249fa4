using System;

namespace DocComments
{
    /// <summary>
    /// Stands for TimeZone.CurrentTimeZone.
    /// </summary>
    internal static class SingletonHolder102
    {
        public static TimeZone Call()
        {
            return TimeZone.CurrentTimeZone;
        }
    }
}
