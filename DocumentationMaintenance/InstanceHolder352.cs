using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Font = font.
    /// </summary>
    internal static class InstanceHolder352
    {
        public static void SetFont(Control control, Font font)
        {
            control.Font = font;
        }
    }
}
