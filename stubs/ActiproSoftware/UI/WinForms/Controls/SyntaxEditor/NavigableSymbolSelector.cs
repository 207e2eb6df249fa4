// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.NavigableSymbolSelector (a code editor library; not served on NuGet for net48 here):
// the drop-down of a code editor's types and members (the stand-in lists none).
using System.Windows.Forms;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public class NavigableSymbolSelector : ComboBox
    {
        /// <summary>The editor whose symbols are listed.</summary>
        public SyntaxEditor SyntaxEditor { get; set; }
    }
}
