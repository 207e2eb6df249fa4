using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DocComments
{
    /// <summary>
    /// An options page editing one list of the configuration, one entry a line (the word and
    /// name lists of OptionsForm's pages 4 to 9); OptionsForm's OK refreshes every page, which
    /// writes the lines back.
    /// </summary>
    internal abstract class WordListPage : UserControl, ILabeled
    {
        private readonly string label;
        private readonly TextBox linesTextBox = new TextBox();

        protected WordListPage(OptionsForm parent, string label, string hint, Func<IEnumerable<string>> lines)
        {
            this.label = label;
            Label hintLabel = new Label { Text = hint, Dock = DockStyle.Top, AutoSize = true };
            linesTextBox.Multiline = true;
            linesTextBox.ScrollBars = ScrollBars.Vertical;
            linesTextBox.Dock = DockStyle.Fill;
            linesTextBox.Lines = new List<string>(lines()).ToArray();
            Controls.Add(linesTextBox);
            Controls.Add(hintLabel);
            // An import changes the configuration in place: the page shows its list again, so OK keeps it.
            parent.AddConfigurationChanged(changed => linesTextBox.Lines = new List<string>(lines()).ToArray());
        }

        public string GetLabel()
        {
            return label;
        }

        public override void Refresh()
        {
            List<string> lines = new List<string>();
            foreach (string line in linesTextBox.Lines)
            {
                if (line.Trim().Length > 0)
                {
                    lines.Add(line.Trim());
                }
            }
            Apply(lines);
            base.Refresh();
        }

        /// <summary>Writes the page's lines back to the configuration.</summary>
        protected abstract void Apply(List<string> lines);

        protected static IEnumerable<string> Strings(System.Collections.IEnumerable items)
        {
            foreach (object item in items)
            {
                yield return Convert.ToString(item);
            }
        }
    }
}
