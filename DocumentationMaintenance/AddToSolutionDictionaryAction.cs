/*
 * Offers a smart tag action that, when chosen in the editor, moves the caret to the start of a
 * flagged word and adds that word to the solution dictionary through
 * AddToSolutionDictionaryCommand. The constructor captures the view, a tracking span, the word and
 * the buffer snapshot current at that moment, and Invoke later resolves the span against that
 * stored snapshot.
 */
using System.Collections.ObjectModel;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using TalreLio.Spelling;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    internal class AddToSolutionDictionaryAction : ISmartTagAction
    {
        private const string DISPLAY_TEXT = "Add '{0}' to Solution Dictionary";
        private ITrackingSpan _currentWord;
        private string _displayText;
        private ITextSnapshot _snapshot;
        private ITextView _textView;
        private WordElement _word;

        public AddToSolutionDictionaryAction(
            ITextView textView, ITrackingSpan currentWord, WordElement word)
        {
            _textView = textView;
            _currentWord = currentWord;
            // The snapshot is fixed here, so Invoke maps the span onto the text as it was when the
            // action was built, not as it is when the action is chosen.
            _snapshot = currentWord.TextBuffer.CurrentSnapshot;
            _displayText = string.Format(DISPLAY_TEXT, word.Word);
            _word = word;
        }

        public string DisplayText
        {
            get { return _displayText; }
        }

        public System.Windows.Media.ImageSource Icon
        {
            get
            {
                return BitmapSourceConverter.ToBitmapSource(TalreLio.GhostDoc.VsPackage.ToolDictionary);
            }
        }

        public bool IsEnabled
        {
            get { return true; }
        }

        public ISmartTagSource Source
        {
            get;
            private set;
        }

        #region ISmartTagAction Members

        public ReadOnlyCollection<SmartTagActionSet> ActionSets
        {
            // Returning null means this action has no nested submenu of further actions.
            get { return null; }
        }

        public void Invoke()
        {
            SnapshotPoint point = _currentWord.GetStartPoint(_snapshot);
            var caretPosition = _textView.Caret.MoveTo(point);

            // Pending Windows Forms messages are processed after the caret move and before the
            // dictionary command runs.
            Application.DoEvents();

            new AddToSolutionDictionaryCommand()
                .AddWordToSolutionDictionary(_word);
        }

        #endregion
    }
}
