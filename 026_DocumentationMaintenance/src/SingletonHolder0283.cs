using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for list.Add(item).
    /// </summary>
    internal static class SingletonHolder0283
    {
        public static void Add(List<string> list, string item)
        {
            list.Add(item);
        }
    }
}
