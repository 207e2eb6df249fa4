// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.EditorDocument (a code editor library; not served on NuGet for net48 here).
// Only the members the project calls: the syntax language of the editor's document.
using ActiproSoftware.Text;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public class EditorDocument
    {
        public ISyntaxLanguage Language { get; set; }
    }
}
