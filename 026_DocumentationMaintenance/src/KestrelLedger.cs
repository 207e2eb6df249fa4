using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for int.TryParse(text, out result).
    /// </summary>
    internal static class KestrelLedger
    {
        public static bool TryParseInt(string text, out int result)
        {
            return int.TryParse(text, out result);
        }
    }
}
