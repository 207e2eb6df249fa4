// Stand-in for ActiproSoftware IContentProvider (a code editor library; not served on NuGet for net48 here): the description of a completion item.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IContentProvider
    {
    }
}
