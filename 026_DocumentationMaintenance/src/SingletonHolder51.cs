using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Enabled = enabled.
    /// </summary>
    internal static class SingletonHolder51
    {
        public static void SetEnabled(Control control, bool enabled)
        {
            control.Enabled = enabled;
        }
    }
}
