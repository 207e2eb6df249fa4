using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Bottom.
    /// </summary>
    internal static class ControlHeightReader
    {
        public static int Read(Control control)
        {
            return control.Bottom;
        }
    }
}
