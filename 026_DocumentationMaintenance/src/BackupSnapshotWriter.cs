using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Focus().
    /// </summary>
    internal static class BackupSnapshotWriter
    {
        public static bool Focus(Control control)
        {
            return control.Focus();
        }
    }
}
