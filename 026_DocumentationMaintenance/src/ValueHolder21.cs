using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for MessageBox.Show(owner, text, caption, buttons, icon).
    /// </summary>
    internal static class ValueHolder21
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
