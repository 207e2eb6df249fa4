using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new List<string>().
    /// </summary>
    internal static class StaticHolder94
    {
        public static List<string> CreateList()
        {
            return new List<string>();
        }
    }
}
