using System.Collections.Generic;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for parameterCache.Clear(): a new code element starts with an empty type-name cache.
    /// </summary>
    internal static class IntelliSenseForParserBased
    {
        public static void OverwriteOverrides(Dictionary<string, string[]> parameterCache)
        {
            parameterCache.Clear();
        }
    }
}
