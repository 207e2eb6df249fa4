using System.ComponentModel;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for e.Cancel.
    /// </summary>
    internal static class InstanceHolder0174
    {
        public static bool GetCancel(CancelEventArgs e)
        {
            return e.Cancel;
        }
    }
}
