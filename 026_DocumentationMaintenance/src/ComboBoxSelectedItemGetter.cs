using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for comboBox.SelectedItem.
    /// </summary>
    internal static class ComboBoxSelectedItemGetter
    {
        public static object GetSelectedItem(ComboBox comboBox)
        {
            return comboBox.SelectedItem;
        }
    }
}
