// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.ScrollBarVisibility (a code editor library; not served on NuGet for net48 here): when a scroll bar shows.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public enum ScrollBarVisibility
    {
        Auto = 0,
        Disabled = 1,
        Never = 2,
    }
}
