using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.DialogResult.
    /// </summary>
    internal static class SelfInstanceHolder076
    {
        public static DialogResult GetDialogResult(Form form)
        {
            return form.DialogResult;
        }
    }
}
