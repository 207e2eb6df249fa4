using System.ComponentModel;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new BackgroundWorker().
    /// </summary>
    internal static class InstanceHolder0603
    {
        public static BackgroundWorker Create()
        {
            return new BackgroundWorker();
        }
    }
}
