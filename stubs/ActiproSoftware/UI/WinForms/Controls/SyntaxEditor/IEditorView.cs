// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorView (a code editor library; not served on NuGet for net48 here): a view of the editor's document.
using ActiproSoftware.Text;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public interface IEditorView
    {
        SyntaxEditor SyntaxEditor { get; }

        ITextSnapshot CurrentSnapshot { get; }

        IEditorViewSelection Selection { get; }

        IEditorViewScroller Scroller { get; }

        ITextSnapshotReader GetReader();
    }
}
