using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.TabIndex = tabIndex.
    /// </summary>
    internal static class GlyphMarker85
    {
        public static void SetTabIndex(Control control, int tabIndex)
        {
            control.TabIndex = tabIndex;
        }
    }
}
