using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Left.
    /// </summary>
    internal static class GlyphMarker104
    {
        public static int GetLeft(Control control)
        {
            return control.Left;
        }
    }
}
