using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for list[index].
    /// </summary>
    internal static class InstanceHolder1303
    {
        public static T GetAt<T>(List<T> list, int index)
        {
            return list[index];
        }
    }
}
