using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for DateTime.Now.
    /// </summary>
    internal static class Marker133
    {
        public static DateTime GetNow()
        {
            return DateTime.Now;
        }
    }
}
