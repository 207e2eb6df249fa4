// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IEditorViewScroller (a code editor library; not served on NuGet for net48 here): scrolls a view.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public interface IEditorViewScroller
    {
        void ScrollToCaret();
    }
}
