using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for dialog.SelectedPath.
    /// </summary>
    internal static class FolderPathReader
    {
        public static string GetSelectedPath(FolderBrowserDialog dialog)
        {
            return dialog.SelectedPath;
        }
    }
}
