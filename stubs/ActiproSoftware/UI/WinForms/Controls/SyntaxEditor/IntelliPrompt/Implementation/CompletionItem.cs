// Stand-in for ActiproSoftware CompletionItem (a code editor library; not served on NuGet for net48 here): an item of a completion list and the text it inserts around the caret.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CompletionItem
    {
        public CompletionItem(string text, IImageSourceProvider imageSourceProvider, IContentProvider descriptionProvider, string autoCompletePreText, string autoCompletePostText)
        {
            Text = text;
            ImageSourceProvider = imageSourceProvider;
            DescriptionProvider = descriptionProvider;
            AutoCompletePreText = autoCompletePreText;
            AutoCompletePostText = autoCompletePostText;
        }

        public string Text { get; private set; }

        public IImageSourceProvider ImageSourceProvider { get; private set; }

        public IContentProvider DescriptionProvider { get; private set; }

        public string AutoCompletePreText { get; private set; }

        public string AutoCompletePostText { get; private set; }
    }
}
