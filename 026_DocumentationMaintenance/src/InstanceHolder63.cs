using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for comboBox.FormattingEnabled = value.
    /// </summary>
    internal static class InstanceHolder63
    {
        public static void Apply(ComboBox comboBox, bool value)
        {
            comboBox.FormattingEnabled = value;
        }
    }
}
