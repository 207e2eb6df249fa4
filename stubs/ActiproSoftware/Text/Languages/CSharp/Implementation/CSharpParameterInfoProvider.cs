// Stand-in for ActiproSoftware.Text.Languages.CSharp.Implementation.CSharpParameterInfoProvider (a code editor library; not served on NuGet for net48 here): C# parameter info,
// at the context of a view's caret (the text-box editor never shows it).
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.UI.WinForms.Controls.SyntaxEditor;

namespace ActiproSoftware.Text.Languages.CSharp.Implementation
{
    public class CSharpParameterInfoProvider
    {
        protected virtual IDotNetContext CreateContext(IEditorView view)
        {
            return new CSharpContextFactory().CreateContext(view.Selection.EndSnapshotOffset, DotNetContextKind.MethodParameterList);
        }
    }
}
