using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Control.Location = location.
    /// </summary>
    internal static class Marker086
    {
        public static void SetLocation(Control control, Point location)
        {
            control.Location = location;
        }
    }
}
