using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for checkBox.Checked.
    /// </summary>
    internal static class InstanceHolder119
    {
        public static bool GetChecked(CheckBox checkBox)
        {
            return checkBox.Checked;
        }
    }
}
