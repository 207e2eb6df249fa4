using System.Drawing;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for label.TextAlign = alignment.
    /// </summary>
    internal static class AlignmentSetter
    {
        public static void SetTextAlign(Label label, ContentAlignment alignment)
        {
            label.TextAlign = alignment;
        }
    }
}
