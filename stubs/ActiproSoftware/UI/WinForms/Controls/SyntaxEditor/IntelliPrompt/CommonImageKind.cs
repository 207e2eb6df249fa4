// Stand-in for ActiproSoftware CommonImageKind (a code editor library; not served on NuGet for net48 here): the stock images of completion items.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt
{
    public enum CommonImageKind
    {
        XmlComment = 0,
        XmlTag = 1,
    }
}
