using System.ComponentModel;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for e.Cancel = cancel.
    /// </summary>
    internal static class SingletonHolder0073
    {
        public static void SetCancel(CancelEventArgs e, bool cancel)
        {
            e.Cancel = cancel;
        }
    }
}
