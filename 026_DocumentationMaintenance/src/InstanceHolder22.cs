using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.AutoSize = value.
    /// </summary>
    internal static class InstanceHolder22
    {
        public static void SetAutoSize(Control control, bool value)
        {
            control.AutoSize = value;
        }
    }
}
