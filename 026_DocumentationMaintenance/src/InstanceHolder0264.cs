using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Dock = dock.
    /// </summary>
    internal static class InstanceHolder0264
    {
        public static void SetDock(Control control, DockStyle dock)
        {
            control.Dock = dock;
        }
    }
}
