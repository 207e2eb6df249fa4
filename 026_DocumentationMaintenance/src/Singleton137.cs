using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for comboBox.DropDownStyle = style.
    /// </summary>
    internal static class Singleton137
    {
        public static void SetDropDownStyle(ComboBox comboBox, ComboBoxStyle style)
        {
            comboBox.DropDownStyle = style;
        }
    }
}
