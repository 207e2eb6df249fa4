using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Font.
    /// </summary>
    internal static class Holder060
    {
        public static Font GetFont(Control control)
        {
            return control.Font;
        }
    }
}
