using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for first == second.
    /// </summary>
    internal static class Holder0372
    {
        public static bool AreEqual(Guid first, Guid second)
        {
            return first == second;
        }
    }
}
