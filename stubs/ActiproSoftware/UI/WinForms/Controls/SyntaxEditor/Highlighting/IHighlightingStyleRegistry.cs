// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry (a code editor library; not served on NuGet for net48 here): the styles by key.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting
{
    public interface IHighlightingStyleRegistry
    {
        IHighlightingStyle GetRegisteredStyle(string key);
    }
}
