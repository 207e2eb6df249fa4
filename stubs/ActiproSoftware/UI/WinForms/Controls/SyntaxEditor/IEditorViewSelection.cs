// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorViewSelection (a code editor library; not served on NuGet for net48 here): the caret and selection of a view.
using ActiproSoftware.Text;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public interface IEditorViewSelection
    {
        int CaretOffset { get; set; }

        /// <summary>The selection's end in the document's current snapshot.</summary>
        TextSnapshotOffset EndSnapshotOffset { get; }
    }
}
