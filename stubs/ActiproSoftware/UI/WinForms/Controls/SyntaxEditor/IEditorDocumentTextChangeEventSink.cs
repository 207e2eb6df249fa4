// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorDocumentTextChangeEventSink (a code editor library; not served on NuGet for net48 here):
// a service of the document's language told by the editor before and after its text changes.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public interface IEditorDocumentTextChangeEventSink
    {
        void NotifyDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e);

        void NotifyDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e);
    }
}
