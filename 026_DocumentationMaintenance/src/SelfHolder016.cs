using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Controls.
    /// </summary>
    internal static class SelfHolder016
    {
        public static Control.ControlCollection GetControls(Control control)
        {
            return control.Controls;
        }
    }
}
