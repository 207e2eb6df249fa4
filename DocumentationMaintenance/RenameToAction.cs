/*
 * Smart tag action that moves the caret to a flagged word and passes it to CorrectSpellingCommand,
 * with or without a replacement. The same class serves both the generic "Rename to..." entry and
 * entries for specific suggestions. The invokeWord text is both the menu label and, unless it
 * equals the generic label, the replacement.
 */
using System.Collections.ObjectModel;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using TalreLio.Spelling;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    internal class RenameToAction : ISmartTagAction
    {
        private const string DISPLAY_TEXT = "Rename to...";
        private ITrackingSpan _currentWord;
        private string _displayText;
        private string _invokeWord;
        private ITextSnapshot _snapshot;
        private ITextView _textView;
        private WordElement _word;

        /// <summary>
        /// Passes the label constant as the invoke word, which Invoke reads as "no replacement
        /// chosen".
        /// </summary>
        public RenameToAction(
            ITextView textView, ITrackingSpan currentWord, WordElement word)
            : this(textView, currentWord, word, DISPLAY_TEXT)
        {
        }

        public RenameToAction(
            ITextView textView, ITrackingSpan currentWord, WordElement word, string invokeWord)
        {
            _textView = textView;
            _currentWord = currentWord;
            _snapshot = currentWord.TextBuffer.CurrentSnapshot;
            // The menu shows the suggestion itself, for example "receive", rather than a formatted
            // phrase.
            _displayText = invokeWord;
            _word = word;
            _invokeWord = invokeWord;
        }

        public string DisplayText
        {
            get { return _displayText; }
        }

        public System.Windows.Media.ImageSource Icon
        {
            get
            {
                // This action has no icon.
                return null;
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
            get { return null; }
        }

        public void Invoke()
        {
            SnapshotPoint point = _currentWord.GetStartPoint(_snapshot);
            var caretPosition = _textView.Caret.MoveTo(point);

            Application.DoEvents();

            // With the three-argument constructor, _invokeWord equals "Rename to..." and null is
            // passed. With invokeWord "receive", "receive" is passed as the replacement.
            new CorrectSpellingCommand()
                .Execute(_word, _invokeWord == DISPLAY_TEXT ? null : _invokeWord);
        }

        #endregion
    }
}
