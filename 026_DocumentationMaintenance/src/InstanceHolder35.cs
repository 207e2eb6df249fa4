using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for errorProvider.Icon.
    /// </summary>
    internal static class InstanceHolder35
    {
        public static Icon GetIcon(ErrorProvider errorProvider)
        {
            return errorProvider.Icon;
        }
    }
}
