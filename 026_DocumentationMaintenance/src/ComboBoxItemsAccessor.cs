using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for comboBox.Items.
    /// </summary>
    internal static class ComboBoxItemsAccessor
    {
        public static ComboBox.ObjectCollection GetItems(ComboBox comboBox)
        {
            return comboBox.Items;
        }
    }
}
