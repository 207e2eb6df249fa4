/*
 * Runs an options page where the user views and edits the file-path patterns that the open
 * solution excludes. The constructor builds the controls and loads the stored '|'-separated
 * pattern string into the list box. It then sets the initial enabled state of the buttons. The
 * Add, Edit and Remove handlers change the list box items and set isModified. Refresh writes the
 * items back and asks the solution to filter its project files again. The resize handler stacks
 * the buttons beside the list using DPI-scaled offsets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc.Gui;
using TalreLio.Spelling.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeItRight.Gui;

namespace DocumentationMaintenance {
    /// <summary>
    /// Ignore list page for setting GhostDoc options.
    /// </summary>
    internal class SolutionIgnoreListPanel : UserControl, IDescribable
    {
        private const string PageTitle = "Solution Ignore List";
        private const string EmptyListBoxItem = "<empty>";

        private GroupBox solutionIgnoreListGroupBox;
        private FlatListBox solutionIgnoreListBox;
        private Infragistics.Win.Misc.UltraButton addSolutionIgnoreListButton;
        private Infragistics.Win.Misc.UltraButton editSolutionIgnoreListButton;
        private Infragistics.Win.Misc.UltraButton removeSolutionIgnoreListButton;
        private Infragistics.Win.Misc.UltraButton testIgnoreListButton;
        private Label warningLabel;
        /// <summary>
        /// Set to true by every successful add, edit or remove; Refresh writes nothing while it is
        /// false.
        /// </summary>
        private bool isModified;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Creates a new instance of the SolutionIgnoreListPanel class.
        /// </summary>
        public SolutionIgnoreListPanel() {
            // InitializeComponent must come first because LoadOptions reads and disables the
            // controls it creates.
            InitializeComponent();
            LoadOptions();

            // Calling the selection handler directly sets Edit and Remove from the current
            // selection, which is empty at this point, so both start disabled.
            OnListBoxSelectionChanged(solutionIgnoreListBox, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the title of the page.
        /// </summary>
        public string Description2() {
            // Returns the constant page title.
            return PageTitle;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Designer components are released only on an explicit Dispose, not when called from a
            // finalizer.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.solutionIgnoreListGroupBox = new System.Windows.Forms.GroupBox();
            this.solutionIgnoreListBox = new TalreLio.CodeItRight.Gui.FlatListBox();
            this.addSolutionIgnoreListButton = new Infragistics.Win.Misc.UltraButton();
            this.editSolutionIgnoreListButton = new Infragistics.Win.Misc.UltraButton();
            this.removeSolutionIgnoreListButton = new Infragistics.Win.Misc.UltraButton();
            this.testIgnoreListButton = new Infragistics.Win.Misc.UltraButton();
            this.warningLabel = new System.Windows.Forms.Label();
            this.solutionIgnoreListGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // solutionIgnoreListGroupBox
            // 
            this.solutionIgnoreListGroupBox.Controls.Add(this.solutionIgnoreListBox);
            this.solutionIgnoreListGroupBox.Controls.Add(this.addSolutionIgnoreListButton);
            this.solutionIgnoreListGroupBox.Controls.Add(this.editSolutionIgnoreListButton);
            this.solutionIgnoreListGroupBox.Controls.Add(this.removeSolutionIgnoreListButton);
            this.solutionIgnoreListGroupBox.Controls.Add(this.testIgnoreListButton);
            this.solutionIgnoreListGroupBox.Controls.Add(this.warningLabel);
            this.solutionIgnoreListGroupBox.Location = new System.Drawing.Point(18, 12);
            this.solutionIgnoreListGroupBox.Name = "SolutionIgnoreListGroupBox";
            this.solutionIgnoreListGroupBox.Size = new System.Drawing.Size(252, 272);
            this.solutionIgnoreListGroupBox.TabIndex = 5;
            this.solutionIgnoreListGroupBox.TabStop = false;
            this.solutionIgnoreListGroupBox.Text = "Ignore Files by Pattern:";
            // 
            // solutionIgnoreListBox
            // 
            this.solutionIgnoreListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.solutionIgnoreListBox.Location = new System.Drawing.Point(8, 20);
            this.solutionIgnoreListBox.MinimumSize = System.Drawing.Size.Empty;
            this.solutionIgnoreListBox.Name = "SolutionIgnoreListBox";
            this.solutionIgnoreListBox.Size = new System.Drawing.Size(242, 220);
            this.solutionIgnoreListBox.TabIndex = 6;
            this.solutionIgnoreListBox.ListBox.FormattingEnabled = true;
            this.solutionIgnoreListBox.ListBox.DoubleClick += new System.EventHandler(this.OnListBoxDoubleClick);
            this.solutionIgnoreListBox.ListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.solutionIgnoreListBox.ListBox.SelectedIndexChanged += new System.EventHandler(this.OnListBoxSelectionChanged);
            // 
            // addSolutionIgnoreListButton
            // 
            this.addSolutionIgnoreListButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.addSolutionIgnoreListButton.Location = new System.Drawing.Point(257, 35);
            this.addSolutionIgnoreListButton.Name = "AddSolutionIgnoreListButton";
            this.addSolutionIgnoreListButton.Size = new System.Drawing.Size(74, 25);
            this.addSolutionIgnoreListButton.TabIndex = 7;
            this.addSolutionIgnoreListButton.Text = "Add...";
            this.addSolutionIgnoreListButton.Click += new System.EventHandler(this.OnAddClick);
            // 
            // editSolutionIgnoreListButton
            // 
            this.editSolutionIgnoreListButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.editSolutionIgnoreListButton.Location = new System.Drawing.Point(257, 93);
            this.editSolutionIgnoreListButton.Name = "EditSolutionIgnoreListButton";
            this.editSolutionIgnoreListButton.Size = new System.Drawing.Size(74, 25);
            this.editSolutionIgnoreListButton.TabIndex = 8;
            this.editSolutionIgnoreListButton.Text = "Edit...";
            this.editSolutionIgnoreListButton.Click += new System.EventHandler(this.OnEditClick);
            // 
            // removeSolutionIgnoreListButton
            // 
            this.removeSolutionIgnoreListButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.removeSolutionIgnoreListButton.Location = new System.Drawing.Point(257, 93);
            this.removeSolutionIgnoreListButton.Name = "RemoveSolutionIgnoreListButton";
            this.removeSolutionIgnoreListButton.Size = new System.Drawing.Size(74, 25);
            this.removeSolutionIgnoreListButton.TabIndex = 9;
            this.removeSolutionIgnoreListButton.Text = "Remove...";
            this.removeSolutionIgnoreListButton.Click += new System.EventHandler(this.OnRemoveClick);
            // 
            // testIgnoreListButton
            // 
            this.testIgnoreListButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.testIgnoreListButton.Location = new System.Drawing.Point(257, 93);
            this.testIgnoreListButton.Name = "TestFilePatternButton";
            this.testIgnoreListButton.Size = new System.Drawing.Size(74, 25);
            this.testIgnoreListButton.TabIndex = 10;
            this.testIgnoreListButton.Text = "&Test...";
            this.testIgnoreListButton.Click += new System.EventHandler(this.OnTestClick);
            // 
            // warningLabel
            // 
            this.warningLabel.Location = new System.Drawing.Point(8, 254);
            this.warningLabel.Name = "IgnoreListWarningLabel";
            this.warningLabel.Size = new System.Drawing.Size(390, 30);
            this.warningLabel.TabIndex = 9;
            this.warningLabel.Text = "List of file path patterns to be ignored - these won\'t be loaded by GhostDoc or b" +
    "e available for any command/action.";
            // 
            // SolutionIgnoreListPanel
            // 
            this.Controls.Add(this.solutionIgnoreListGroupBox);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "SolutionIgnoreListPanel";
            this.Size = new System.Drawing.Size(424, 280);
            this.Resize += new System.EventHandler(this.OnPanelResize);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Appends the dialog's pattern at the end of the list on OK. Existing entries are not
        /// compared, so the same pattern can appear twice.
        /// </summary>
        private void OnAddClick(object sender, EventArgs e) {
            AddFilePatternForm form = new AddFilePatternForm();

            try {
                if(form.ShowDialog(this) == DialogResult.OK) {
                    solutionIgnoreListBox.ListBox.Items.Add(form.GetPattern());
                    isModified=true;
                }
            } finally {
                // Disposing in finally releases the dialog even if ShowDialog or GetPattern
                // throws.
                if (form != null) {((IDisposable)(form)).Dispose();}
            }
        }

        private void OnEditClick(object sender, EventArgs e) {
            // The list allows multi-selection, but SelectedIndex gives one index, so a single
            // entry is edited. It is -1 when nothing is selected, for example after a double-click
            // with no selection.
            int selectedIndex = solutionIgnoreListBox.ListBox.SelectedIndex;
            if (selectedIndex < 0) {
                return;
            }

            AddFilePatternForm form = new AddFilePatternForm();

            try {
                // The dialog starts with the current text; `as string` passes null if the item is
                // not a string.
                form.SetPattern(solutionIgnoreListBox.ListBox.Items[selectedIndex] as string);
                if(form.ShowDialog(this) == DialogResult.OK) {
                    // Assigning by index replaces the entry in place, so its position in the list
                    // is kept.
                    solutionIgnoreListBox.ListBox.Items[solutionIgnoreListBox.ListBox.SelectedIndex] = form.GetPattern();
                    isModified=true;
                }
            } finally {
                if (form != null) {((IDisposable)(form)).Dispose();}
            }
        }

        private void OnRemoveClick(object sender, EventArgs e) {
            if(solutionIgnoreListBox.ListBox.SelectedIndices != null) {
                if (solutionIgnoreListBox.ListBox.SelectedIndices.Count > 0) {
                    string question = "Are you sure want to remove these file patterns?";
                    // The confirmation text is singular for exactly one selected entry and plural
                    // otherwise.
                    if (solutionIgnoreListBox.ListBox.SelectedIndices.Count == 1) {
                        question = "Are you sure want to remove this file pattern?";
                    }

                    GrowlMessageService messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                    if (messageService.AskQuestion(this, question, this.ProductName)) {
                        // The selected items are copied first because removing entries shifts the
                        // indices being enumerated. For [a,b,c,d] with indices 1 and 3 selected,
                        // removing index 1 leaves [a,c,d], where index 3 no longer exists.
                        // Collecting b and d first removes both, giving [a,c].
                        ArrayList itemsToRemove = new ArrayList();
                        foreach (int index in solutionIgnoreListBox.ListBox.SelectedIndices) {
                            itemsToRemove.Add(solutionIgnoreListBox.ListBox.Items[index]);
                        }
                        foreach (object item in itemsToRemove) {
                            // Remove(object) drops the first equal entry; with duplicate patterns
                            // that may be an earlier copy, but the same number of entries go.
                            solutionIgnoreListBox.ListBox.Items.Remove(item);
                        }
                        isModified=true;
                    }
                }
            }
        }

        private void OnTestClick(object sender, EventArgs e) {
            // Passes a snapshot of the current, possibly unsaved, patterns to the test dialog so
            // it cannot change the list box.
            string[] patterns = new string[solutionIgnoreListBox.ListBox.Items.Count];
            solutionIgnoreListBox.ListBox.Items.CopyTo(patterns, 0);

            TestFilePatternsForm form = new TestFilePatternsForm(new List<string>(patterns));
            try {
                form.ShowDialog(this);
            } finally {
                if (form != null) {((IDisposable)(form)).Dispose();}
            }
        }

        private void OnListBoxDoubleClick(object sender, EventArgs e) {
            // A double-click on the list acts like the Edit button.
            OnEditClick(sender, e);
        }

        private void OnListBoxSelectionChanged(object sender, EventArgs e) {
            bool hasSelection;
            if (solutionIgnoreListBox.ListBox.SelectedItems != null) {
                // Edit and Remove are enabled only while at least one entry is selected; Add and
                // Test are not touched here.
                hasSelection = solutionIgnoreListBox.ListBox.SelectedItems.Count>0;
            }
            else {
                hasSelection = false;
            }
            removeSolutionIgnoreListButton.Enabled = hasSelection;
            editSolutionIgnoreListButton.Enabled = hasSelection;
        }

        private void OnPanelResize(object sender, EventArgs e) {
            // The group box runs from its own left offset to the panel's right edge; with a
            // 424-wide panel and left 18 it becomes 406 wide. Its height is the panel height minus
            // DPI(20).
            solutionIgnoreListGroupBox.Size = new Size(this.Width-solutionIgnoreListGroupBox.Left, this.Height - ControlScale.DPI(20));
            // The list width leaves room for the button column plus a DPI(12) margin. Its height
            // subtracts DPI(20), DPI(32) and DPI(5), keeping space for the warning label
            // underneath.
            solutionIgnoreListBox.Size = new Size(solutionIgnoreListGroupBox.Width - solutionIgnoreListBox.Left - addSolutionIgnoreListButton.Width - ControlScale.DPI(12), solutionIgnoreListGroupBox.Height-ControlScale.DPI(20) - ControlScale.DPI(32) - ControlScale.DPI(5));
            addSolutionIgnoreListButton.Location = new Point(solutionIgnoreListBox.Left +solutionIgnoreListBox.Width+ControlScale.DPI(5), solutionIgnoreListBox.Location.Y - ControlScale.DPI(1));
            // Each button sits DPI(5) right of the list and DPI(5) below the one above, so this
            // order (Add, Edit, Remove, Test) matters.
            editSolutionIgnoreListButton.Location = new Point(solutionIgnoreListBox.Left + solutionIgnoreListBox.Width + ControlScale.DPI(5), addSolutionIgnoreListButton.Location.Y + addSolutionIgnoreListButton.Height + ControlScale.DPI(5));
            removeSolutionIgnoreListButton.Location = new Point(solutionIgnoreListBox.Left + solutionIgnoreListBox.Width + ControlScale.DPI(5), editSolutionIgnoreListButton.Location.Y + editSolutionIgnoreListButton.Height + ControlScale.DPI(5));
            testIgnoreListButton.Location = new Point(solutionIgnoreListBox.Left + solutionIgnoreListBox.Width + ControlScale.DPI(5), removeSolutionIgnoreListButton.Location.Y + removeSolutionIgnoreListButton.Height + ControlScale.DPI(5));
            
            warningLabel.Size = new Size(solutionIgnoreListGroupBox.Width-ControlScale.DPI(10), warningLabel.Height);
            // The label is pinned DPI(34) above the group box's bottom edge.
            warningLabel.Top = solutionIgnoreListGroupBox.Height - ControlScale.DPI(34);
        }

        /// <summary>
        /// Saves the ignore list to the open solution's properties when it was changed.
        /// </summary>
        public new void Refresh() {
            // Nothing is saved unless the list changed. Nothing is saved either when no solution
            // is open, even if the list changed.
            if(isModified) {
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                if (projectService.CurrentOpenSolution == null) {
                    return;
                }

                // set solution ignore list
                SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));

                if(propertyService != null) {
                    string[] patterns = new string[solutionIgnoreListBox.ListBox.Items.Count];
                    solutionIgnoreListBox.ListBox.Items.CopyTo(patterns, 0);
                    // Items are joined with '|', the separator LoadOptions splits on;
                    // ["*.g.cs","bin\*"] is stored as "*.g.cs|bin\*". An empty list is stored as
                    // an empty string.
                    propertyService.SetProperty("ExcludeFilePatterns", string.Join("|", patterns));

                    // Refiltering after the property is set makes the solution apply the new
                    // patterns to its loaded project files.
                    projectService.CurrentOpenSolution.FilterProjectFilesByPatterns();
                }
            }
        }

        /// <summary>
        /// Loads the ignore list from the open solution's properties.
        /// </summary>
        private void LoadOptions() {
            removeSolutionIgnoreListButton.Enabled=false;
            if (((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).CurrentOpenSolution == null) {
                // With no open solution the list and the Add, Remove and Test buttons are
                // disabled, and the list stays empty.
                removeSolutionIgnoreListButton.Enabled = testIgnoreListButton.Enabled = addSolutionIgnoreListButton.Enabled = solutionIgnoreListBox.Enabled=solutionIgnoreListBox.ListBox.Enabled = false;
                return;
            }

            // get solution ignore list
            SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));

            if(propertyService != null) {
                // clear any existing list items
                solutionIgnoreListBox.ListBox.Items.Clear();

                // A missing property is read as an empty string, which leaves the list empty.
                string patternList = propertyService.GetProperty("ExcludeFilePatterns", string.Empty);

                if(!string.IsNullOrEmpty(patternList)) {
                    // RemoveEmptyEntries drops empty segments, then each pattern is trimmed; "a|
                    // b||" yields "a" and "b".
                    string[] patterns = patternList.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);

                    if(patterns != null && patterns.Length > 0) {
                        foreach(string pattern in patterns) {
                            solutionIgnoreListBox.ListBox.Items.Add(pattern.Trim());
                        }
                    }
                }
            }
        }
    }
}
