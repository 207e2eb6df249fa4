// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.IHighlightingStyle (a code editor library; not served on NuGet for net48 here): the colours of a kind of text.
using System.Drawing;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting
{
    public interface IHighlightingStyle
    {
        Color BackColor { get; }
    }
}
