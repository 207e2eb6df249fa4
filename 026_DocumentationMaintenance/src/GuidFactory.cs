using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Guid.NewGuid().
    /// </summary>
    internal static class GuidFactory
    {
        public static Guid NewGuid()
        {
            return Guid.NewGuid();
        }
    }
}
