// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.ICompletionProvider (a code editor library; not served on NuGet for net48 here):
// the completion service of a language (the text-box editor never asks it).
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt
{
    public interface ICompletionProvider
    {
        bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
    }
}
