using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.BackColor = color.
    /// </summary>
    internal static class SingletonHolder0592
    {
        public static void SetBackColor(Control control, Color color)
        {
            control.BackColor = color;
        }
    }
}
