using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for errorProvider.Icon = icon.
    /// </summary>
    internal static class SingletonHolder024
    {
        public static void SetIcon(ErrorProvider errorProvider, Icon icon)
        {
            errorProvider.Icon = icon;
        }
    }
}
