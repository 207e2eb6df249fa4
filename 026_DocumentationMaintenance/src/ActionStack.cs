using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.PerformLayout().
    /// </summary>
    internal static class ActionStack
    {
        public static void Apply(Control control)
        {
            control.PerformLayout();
        }
    }
}
