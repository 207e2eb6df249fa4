using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for dictionary.Add(key, value).
    /// </summary>
    internal static class OptionGroup139
    {
        public static void Add(Dictionary<int, string> dictionary, int key, string value)
        {
            dictionary.Add(key, value);
        }
    }
}
