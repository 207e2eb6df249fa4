// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.Implementation.HighlightingStyle (a code editor library; not served on NuGet for net48 here):
// the colours of a kind of text (empty unless given).
using System.Drawing;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.Implementation
{
    public class HighlightingStyle : IHighlightingStyle
    {
        public HighlightingStyle()
        {
        }

        public HighlightingStyle(Color? foreground)
            : this(foreground, null)
        {
        }

        public HighlightingStyle(Color? foreground, Color? background)
        {
            ForeColor = foreground ?? Color.Empty;
            BackColor = background ?? Color.Empty;
        }

        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }
    }
}
