using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.BackColor.
    /// </summary>
    internal static class SingletonHolder1232
    {
        public static Color GetBackColor(Control control)
        {
            return control.BackColor;
        }
    }
}
