using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The content of the spelling report tool window: the list of misspelled words.
    /// </summary>
    internal class SpellingReportControl : UserControl
    {
        private readonly SpellingErrorListView errorListView;

        public SpellingReportControl()
        {
            errorListView = new SpellingErrorListView();
            errorListView.Dock = DockStyle.Fill;
            Controls.Add(errorListView);
        }

        public SpellingErrorListView GetErrorListView()
        {
            return errorListView;
        }
    }
}
