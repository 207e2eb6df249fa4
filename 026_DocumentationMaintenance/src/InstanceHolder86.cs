using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for list.Count.
    /// </summary>
    internal static class InstanceHolder86
    {
        public static int GetCount<T>(List<T> list)
        {
            return list.Count;
        }
    }
}
