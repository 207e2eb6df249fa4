using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for controls.Add(control).
    /// </summary>
    internal static class InstanceHolder96
    {
        public static void Add(Control.ControlCollection controls, Control control)
        {
            controls.Add(control);
        }
    }
}
