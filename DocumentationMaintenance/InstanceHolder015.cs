using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for date.ToShortDateString().
    /// </summary>
    internal static class InstanceHolder015
    {
        public static string Format(ref DateTime date)
        {
            return date.ToShortDateString();
        }
    }
}
