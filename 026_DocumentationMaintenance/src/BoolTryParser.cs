using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for bool.TryParse(text, out result).
    /// </summary>
    internal static class BoolTryParser
    {
        public static bool TryParse(string text, ref bool result)
        {
            return bool.TryParse(text, out result);
        }
    }
}
