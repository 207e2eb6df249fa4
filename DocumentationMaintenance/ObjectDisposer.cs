using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for ((IDisposable)value).Dispose().
    /// </summary>
    internal static class ObjectDisposer
    {
        public static void Dispose(object value)
        {
            ((IDisposable)value).Dispose();
        }
    }
}
