using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Location = location.
    /// </summary>
    internal static class Marker010
    {
        public static void SetLocation(Control control, Point location)
        {
            control.Location = location;
        }
    }
}
