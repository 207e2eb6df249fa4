using System.ComponentModel;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for worker.DoWork += handler.
    /// </summary>
    internal static class InstanceHolder192
    {
        public static void AddDoWork(BackgroundWorker worker, DoWorkEventHandler handler)
        {
            worker.DoWork += handler;
        }
    }
}
