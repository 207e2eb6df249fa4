using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for offset.Hours.
    /// </summary>
    internal static class StaticHolder56
    {
        public static int GetHours(ref TimeSpan offset)
        {
            return offset.Hours;
        }
    }
}
