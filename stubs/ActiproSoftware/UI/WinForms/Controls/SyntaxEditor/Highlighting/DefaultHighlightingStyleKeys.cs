// Stand-in for ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.DefaultHighlightingStyleKeys (a code editor library; not served on NuGet for net48 here): the keys of the stock styles.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting
{
    public static class DefaultHighlightingStyleKeys
    {
        public const string Comment = "Comment";
    }
}
