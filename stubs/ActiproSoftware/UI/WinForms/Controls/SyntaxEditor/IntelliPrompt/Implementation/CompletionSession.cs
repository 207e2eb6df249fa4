// Stand-in for ActiproSoftware CompletionSession (a code editor library; not served on NuGet for net48 here): a completion list opened on a view.
// The text-box editor shows no list: Open records the view, nothing is ever selected, and the session is never dismissed.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CompletionSession
    {
        private readonly List<CompletionItem> items = new List<CompletionItem>();
        private readonly List<char> allowedCharacters = new List<char>();

        public event EventHandler Dismissed;

        public bool CanCommitWithoutPopup { get; set; }

        public CompletionMatchOptions MatchOptions { get; set; }

        public ICollection<char> AllowedCharacters
        {
            get { return allowedCharacters; }
        }

        public IList<CompletionItem> Items
        {
            get { return items; }
        }

        public IEditorView View { get; private set; }

        public void SortItems()
        {
            items.Sort((x, y) => string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase));
        }

        public void Open(IEditorView view)
        {
            View = view;
        }

        /// <summary>The text of the selected item; null, since the stand-in selects none.</summary>
        public string GetSelectedItemText()
        {
            return null;
        }
    }
}
