using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for comboBox.SelectedIndex = index.
    /// </summary>
    internal static class InstanceHolder1364
    {
        public static void SetSelectedIndex(ComboBox comboBox, int index)
        {
            comboBox.SelectedIndex = index;
        }
    }
}
