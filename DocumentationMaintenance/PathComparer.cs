using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for dictionary.ContainsKey(path).
    /// </summary>
    internal static class PathComparer
    {
        public static bool ContainsPath<T>(Dictionary<string, T> dictionary, string path)
        {
            return dictionary.ContainsKey(path);
        }
    }
}
