using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.Compare(left, right, comparison).
    /// </summary>
    internal static class Holder1052
    {
        public static int Compare(string left, string right, StringComparison comparison)
        {
            return string.Compare(left, right, comparison);
        }
    }
}
