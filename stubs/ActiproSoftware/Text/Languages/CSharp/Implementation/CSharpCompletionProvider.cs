// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpCompletionProvider (a code editor library; not served on NuGet for net48 here): C# completion,
// which lists what is there at the context of a view's caret (the text-box editor never asks for a list).
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpCompletionProvider
    {
        protected virtual IDotNetContext CreateContext(IEditorView view)
        {
            return new CSharpContextFactory().CreateContext(view.Selection.EndSnapshotOffset, DotNetContextKind.SelfAndSiblings);
        }
    }
}
