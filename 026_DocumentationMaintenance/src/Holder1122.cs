using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for MessageBox.Show(text, caption, buttons, icon).
    /// </summary>
    internal static class Holder1122
    {
        public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}
