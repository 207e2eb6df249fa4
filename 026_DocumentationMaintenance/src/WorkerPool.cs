using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for GC.SuppressFinalize(instance).
    /// </summary>
    internal static class WorkerPool
    {
        public static void Release(object instance)
        {
            GC.SuppressFinalize(instance);
        }
    }
}
