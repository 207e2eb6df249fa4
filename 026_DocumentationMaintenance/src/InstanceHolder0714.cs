using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new FolderBrowserDialog().
    /// </summary>
    internal static class InstanceHolder0714
    {
        public static FolderBrowserDialog CreateFolderBrowserDialog()
        {
            return new FolderBrowserDialog();
        }
    }
}
