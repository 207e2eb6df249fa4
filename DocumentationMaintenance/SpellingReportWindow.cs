using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using TalreLio.Spelling;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The spelling report tool window. While its context menu is up it holds the adornment entry
    /// of the row under the cursor (initialized), which the correction and dictionary commands
    /// then act on.
    /// </summary>
    [Guid("9C2E8B1A-4F3D-4E8B-9A51-6D2C7B3E8F10")]
    internal class SpellingReportWindow : ToolWindowPane
    {
        private readonly SpellingReportControl control;

        private bool initialized;

        private AdornmentEntry reportData;

        public SpellingReportWindow()
            : base(null)
        {
            control = new SpellingReportControl();
        }

        public override IWin32Window Window
        {
            get { return control; }
        }

        public bool IsInitialized()
        {
            return initialized;
        }

        public void SetInitialized(bool value)
        {
            initialized = value;
        }

        public AdornmentEntry GetReportData()
        {
            return reportData;
        }

        public void SetReportData(AdornmentEntry entry)
        {
            reportData = entry;
        }

        public void ClearReport()
        {
            control.GetErrorListView().Items.Clear();
        }

        /// <summary>
        /// A corrected word: its rows leave the report.
        /// </summary>
        public void AddWordElement(WordElement element)
        {
            RemoveItems(item => item.Element() == element);
        }

        /// <summary>
        /// A closed file: its rows leave the report.
        /// </summary>
        public void SetReportText(string fileName)
        {
            RemoveItems(item => string.Equals(item.Element().SourceLine.SourceFile.FullName, Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase));
        }

        private void RemoveItems(Predicate<SpellingErrorListItem> match)
        {
            ListView listView = control.GetErrorListView();
            List<SpellingErrorListItem> outdated = new List<SpellingErrorListItem>();
            foreach (ListViewItem item in listView.Items)
            {
                SpellingErrorListItem errorItem = item as SpellingErrorListItem;
                if (errorItem != null && match(errorItem))
                {
                    outdated.Add(errorItem);
                }
            }
            foreach (SpellingErrorListItem item in outdated)
            {
                listView.Items.Remove(item);
            }
        }
    }
}
