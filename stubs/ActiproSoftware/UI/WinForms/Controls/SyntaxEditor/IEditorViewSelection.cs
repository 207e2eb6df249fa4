// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorViewSelection (a code editor library; not served on NuGet for net48 here): the caret of a view.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public interface IEditorViewSelection
    {
        int CaretOffset { get; set; }
    }
}
