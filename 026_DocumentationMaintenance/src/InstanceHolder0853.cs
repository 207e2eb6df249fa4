using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for dialog.Description = description.
    /// </summary>
    internal static class InstanceHolder0853
    {
        public static void SetDescription(FolderBrowserDialog dialog, string description)
        {
            dialog.Description = description;
        }
    }
}
