using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.TabIndex.
    /// </summary>
    internal static class SingletonHolder0910
    {
        public static int GetTabIndex(Control control)
        {
            return control.TabIndex;
        }
    }
}
