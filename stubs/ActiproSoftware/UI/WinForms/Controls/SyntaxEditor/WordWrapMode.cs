// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.WordWrapMode (a code editor library; not served on NuGet for net48 here): how long lines wrap.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor
{
    public enum WordWrapMode
    {
        None = 0,
        Word = 1,
    }
}
