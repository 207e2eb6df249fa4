using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Size = size.
    /// </summary>
    internal static class SingletonHolder048
    {
        public static void SetSize(Control control, Size size)
        {
            control.Size = size;
        }
    }
}
