using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Control.Width.
    /// </summary>
    internal static class Holder0082
    {
        public static int GetWidth(Control control)
        {
            return control.Width;
        }
    }
}
