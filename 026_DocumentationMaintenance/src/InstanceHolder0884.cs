using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new TextBox().
    /// </summary>
    internal static class InstanceHolder0884
    {
        public static TextBox Create()
        {
            return new TextBox();
        }
    }
}
