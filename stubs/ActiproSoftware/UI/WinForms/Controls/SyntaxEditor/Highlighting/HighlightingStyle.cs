// Stand-in for ActiproSoftware HighlightingStyle (a code editor library; not served on NuGet for net48 here): the colours of a kind of text (empty unless set).
using System.Drawing;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting
{
    public class HighlightingStyle : IHighlightingStyle
    {
        public Color BackColor { get; set; }
    }
}
