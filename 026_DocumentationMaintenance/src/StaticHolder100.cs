using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for dialog.ShowNewFolderButton = value.
    /// </summary>
    internal static class StaticHolder100
    {
        public static void SetShowNewFolderButton(FolderBrowserDialog dialog, bool value)
        {
            dialog.ShowNewFolderButton = value;
        }
    }
}
