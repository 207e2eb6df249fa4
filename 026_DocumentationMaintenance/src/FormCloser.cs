using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for form.DialogResult = result.
    /// </summary>
    internal static class FormCloser
    {
        public static void SetDialogResult(Form form, DialogResult result)
        {
            form.DialogResult = result;
        }
    }
}
