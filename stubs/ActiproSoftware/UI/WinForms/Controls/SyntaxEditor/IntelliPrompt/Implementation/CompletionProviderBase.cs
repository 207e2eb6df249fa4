// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation.CompletionProviderBase (a code editor library; not served on NuGet for net48 here):
// a language's completion service, opening a session when asked.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public abstract class CompletionProviderBase : ICompletionProvider
    {
        public abstract bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
    }
}
