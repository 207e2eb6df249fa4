using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for control.Anchor = anchor.
    /// </summary>
    internal static class SchemaIndex
    {
        public static void SetAnchor(Control control, AnchorStyles anchor)
        {
            control.Anchor = anchor;
        }
    }
}
