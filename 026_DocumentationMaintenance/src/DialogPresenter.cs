using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for dialog.ShowDialog().
    /// </summary>
    internal static class DialogPresenter
    {
        public static DialogResult ShowDialog(CommonDialog dialog)
        {
            return dialog.ShowDialog();
        }
    }
}
