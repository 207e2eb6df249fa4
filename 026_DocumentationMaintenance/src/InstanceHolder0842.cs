using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for char.IsDigit(c).
    /// </summary>
    internal static class InstanceHolder0842
    {
        public static bool IsDigit(char c)
        {
            return char.IsDigit(c);
        }
    }
}
