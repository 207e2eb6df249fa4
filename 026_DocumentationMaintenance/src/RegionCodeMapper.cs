using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for list.ToArray().
    /// </summary>
    internal static class RegionCodeMapper
    {
        public static string[] ToArray(List<string> list)
        {
            return list.ToArray();
        }
    }
}
