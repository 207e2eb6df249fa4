// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpQuickInfoProvider (a code editor library; not served on NuGet for net48 here): C# quick info, at the
// context of an offset of a view (the text-box editor never shows it).
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpQuickInfoProvider
    {
        public virtual object GetContext(IEditorView view, int offset)
        {
            return new CSharpContextFactory().CreateContext(new TextSnapshotOffset(view.CurrentSnapshot, offset));
        }
    }
}
