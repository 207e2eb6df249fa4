using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for comboBox.SelectedIndex.
    /// </summary>
    internal static class StaticHolder19
    {
        public static int GetSelectedIndex(ComboBox comboBox)
        {
            return comboBox.SelectedIndex;
        }
    }
}
