using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Text.
    /// </summary>
    internal static class ReportHeaderWriter
    {
        public static string GetText(Control control)
        {
            return control.Text;
        }
    }
}
