// Stand-in for ActiproSoftware HtmlContentProvider (a code editor library; not served on NuGet for net48 here): a completion item's description as HTML text (shown nowhere).
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class HtmlContentProvider : IContentProvider
    {
        public HtmlContentProvider(string htmlSnippet)
        {
            HtmlSnippet = htmlSnippet;
        }

        public string HtmlSnippet { get; private set; }
    }
}
