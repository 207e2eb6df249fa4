using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for checkBox.Checked = value.
    /// </summary>
    internal static class Holder037
    {
        public static void Apply(CheckBox checkBox, bool value)
        {
            checkBox.Checked = value;
        }
    }
}
