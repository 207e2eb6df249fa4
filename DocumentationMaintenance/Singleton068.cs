using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new Dictionary&lt;string, int&gt;().
    /// </summary>
    internal static class Singleton068
    {
        public static Dictionary<string, int> Create()
        {
            return new Dictionary<string, int>();
        }
    }
}
