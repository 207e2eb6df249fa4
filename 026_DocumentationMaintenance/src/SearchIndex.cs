using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for button.DialogResult = result.
    /// </summary>
    internal static class SearchIndex
    {
        public static void SetDialogResult(Button button, DialogResult result)
        {
            button.DialogResult = result;
        }
    }
}
