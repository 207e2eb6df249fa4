using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for dictionary.Add(key, value).
    /// </summary>
    internal static class SingletonHolder127
    {
        public static void Add(Dictionary<string, int> dictionary, string key, int value)
        {
            dictionary.Add(key, value);
        }
    }
}
