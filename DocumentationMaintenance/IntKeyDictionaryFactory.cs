using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Dictionary&lt;int, string&gt;().
    /// </summary>
    internal static class IntKeyDictionaryFactory
    {
        public static Dictionary<int, string> Create()
        {
            return new Dictionary<int, string>();
        }
    }
}
