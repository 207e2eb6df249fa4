/*
 * Shows and edits the solution's list of ignored file patterns, which is stored in the solution
 * property "ExcludeFilePatterns" as a single pipe-separated string. The constructor loads that
 * string into a sorted, multi-select list. Add, Edit and Remove change only the list box and set a
 * dirty flag. Refresh writes the list back and has the open solution filter its project files
 * again, but only if the flag is set. With no open solution the panel loads nothing and disables
 * the list and most buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc.Gui;
using FlatListBox = TalreLio.CodeItRight.Gui.FlatListBox;

namespace DocComments {
    /// <summary>
    /// Offers its caption through ILabeled.GetLabel. Its Refresh is declared with new, so the save
    /// logic runs only when it is called through this type, not through Control.
    /// </summary>
    internal class SolutionIgnoreListPanel: UserControl, ILabeled {
        #region Fields (11) 

        private const string Caption = "Solution Ignore List";
        private const string EmptyText = "<empty>";
        private GroupBox groupBoxSolutionIgnoreList;
        private FlatListBox solutionIgnoreListBox;
        private UltraButton buttonAddSolutionIgnoreList;
        private UltraButton buttonEditSolutionIgnoreList;
        private UltraButton buttonRemoveSolutionIgnoreList;
        private UltraButton buttonTestPattern;
        private Label labelIgnoreListWarning;
        /// <summary>
        /// Set by every successful add, edit or remove and read only by Refresh, so an unchanged
        /// list is never written back.
        /// </summary>
        private bool propertiesChanged = false;
        private System.ComponentModel.Container components = null;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// InitializeData must run after InitializeComponent because it fills and disables controls
        /// that InitializeComponent creates.
        /// </summary>
        public SolutionIgnoreListPanel() { 
            this.InitializeComponent();
            this.InitializeData();

            // Makes Edit and Remove match the initial empty selection, before the user has raised
            // any SelectedIndexChanged event.
            this.UpdateControls(this.solutionIgnoreListBox, EventArgs.Empty);
        } 

        #endregion Constructors 

        #region Methods (12) 

        public string GetLabel() { 
            return Caption;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() { 
            this.components = new System.ComponentModel.Container();
            this.groupBoxSolutionIgnoreList = new System.Windows.Forms.GroupBox();
            this.solutionIgnoreListBox = new TalreLio.CodeItRight.Gui.FlatListBox();
            this.buttonAddSolutionIgnoreList = new Infragistics.Win.Misc.UltraButton();
            this.buttonEditSolutionIgnoreList = new Infragistics.Win.Misc.UltraButton();
            this.buttonRemoveSolutionIgnoreList = new Infragistics.Win.Misc.UltraButton();
            this.buttonTestPattern = new Infragistics.Win.Misc.UltraButton();
            this.labelIgnoreListWarning = new System.Windows.Forms.Label();
            this.groupBoxSolutionIgnoreList.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSolutionIgnoreList
            // 
            this.groupBoxSolutionIgnoreList.Location = new System.Drawing.Point(18, 12);
            this.groupBoxSolutionIgnoreList.Name = "SolutionIgnoreListGroupBox";
            this.groupBoxSolutionIgnoreList.Size = new System.Drawing.Size(252, 272);
            this.groupBoxSolutionIgnoreList.TabIndex = 5;
            this.groupBoxSolutionIgnoreList.TabStop = false;
            this.groupBoxSolutionIgnoreList.Text = "Ignore Files by Pattern:";
            this.groupBoxSolutionIgnoreList.Controls.Add(this.solutionIgnoreListBox);
            this.groupBoxSolutionIgnoreList.Controls.Add(this.buttonAddSolutionIgnoreList);
            this.groupBoxSolutionIgnoreList.Controls.Add(this.buttonEditSolutionIgnoreList);
            this.groupBoxSolutionIgnoreList.Controls.Add(this.buttonRemoveSolutionIgnoreList);
            this.groupBoxSolutionIgnoreList.Controls.Add(this.buttonTestPattern);
            this.groupBoxSolutionIgnoreList.Controls.Add(this.labelIgnoreListWarning);
            // 
            // solutionIgnoreListBox
            // 
            this.solutionIgnoreListBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.solutionIgnoreListBox.Location = new System.Drawing.Point(8, 20);
            this.solutionIgnoreListBox.Name = "SolutionIgnoreListBox";
            this.solutionIgnoreListBox.Size = new System.Drawing.Size(242, 220);
            this.solutionIgnoreListBox.TabIndex = 6;
            this.solutionIgnoreListBox.ListBox.Sorted = true;
            this.solutionIgnoreListBox.ListBox.DoubleClick += new System.EventHandler(this.solutionIgnoreListBox_DoubleClick);
            this.solutionIgnoreListBox.ListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.solutionIgnoreListBox.ListBox.SelectedIndexChanged += new System.EventHandler(this.UpdateControls);
            // 
            // buttonAddSolutionIgnoreList
            // 
            this.buttonAddSolutionIgnoreList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.buttonAddSolutionIgnoreList.Location = new System.Drawing.Point(257, 35);
            this.buttonAddSolutionIgnoreList.Name = "AddSolutionIgnoreListButton";
            this.buttonAddSolutionIgnoreList.Size = new System.Drawing.Size(74, 25);
            this.buttonAddSolutionIgnoreList.TabIndex = 7;
            this.buttonAddSolutionIgnoreList.Text = "Add...";
            this.buttonAddSolutionIgnoreList.Click += new System.EventHandler(this.AddSolutionIgnoreList);
            // 
            // buttonEditSolutionIgnoreList
            // 
            this.buttonEditSolutionIgnoreList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.buttonEditSolutionIgnoreList.Location = new System.Drawing.Point(257, 93);
            this.buttonEditSolutionIgnoreList.Name = "EditSolutionIgnoreListButton";
            this.buttonEditSolutionIgnoreList.Size = new System.Drawing.Size(74, 25);
            this.buttonEditSolutionIgnoreList.TabIndex = 8;
            this.buttonEditSolutionIgnoreList.Text = "Edit...";
            this.buttonEditSolutionIgnoreList.Click += new System.EventHandler(this.EditSolutionIgnoreList);
            // 
            // buttonRemoveSolutionIgnoreList
            // 
            this.buttonRemoveSolutionIgnoreList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.buttonRemoveSolutionIgnoreList.Location = new System.Drawing.Point(257, 93);
            this.buttonRemoveSolutionIgnoreList.Name = "RemoveSolutionIgnoreListButton";
            this.buttonRemoveSolutionIgnoreList.Size = new System.Drawing.Size(74, 25);
            this.buttonRemoveSolutionIgnoreList.TabIndex = 9;
            this.buttonRemoveSolutionIgnoreList.Text = "Remove...";
            this.buttonRemoveSolutionIgnoreList.Click += new System.EventHandler(this.RemoveSolutionIgnoreList);
            // 
            // buttonTestPattern
            // 
            this.buttonTestPattern.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.buttonTestPattern.Location = new System.Drawing.Point(257, 93);
            this.buttonTestPattern.Name = "TestFilePatternButton";
            this.buttonTestPattern.Size = new System.Drawing.Size(74, 25);
            this.buttonTestPattern.TabIndex = 10;
            this.buttonTestPattern.Text = "&Test...";
            this.buttonTestPattern.Click += new System.EventHandler(this.TestFilePatternButtonClick);
            // 
            // labelIgnoreListWarning
            // 
            this.labelIgnoreListWarning.Location = new System.Drawing.Point(8, 254);
            this.labelIgnoreListWarning.Name = "IgnoreListWarningLabel";
            this.labelIgnoreListWarning.Size = new System.Drawing.Size(390, 25);
            this.labelIgnoreListWarning.TabIndex = 9;
            this.labelIgnoreListWarning.Text = "File patterns to be ignored by any GhostDoc action.";
            // 
            // SolutionIgnoreListPanel
            // 
            this.Controls.Add(this.groupBoxSolutionIgnoreList);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "SolutionIgnoreListPanel";
            this.Size = new System.Drawing.Size(424, 280);
            this.Resize += new System.EventHandler(this.SolitionIgnoreListPanel_Resize);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ResumeLayout(false);
            this.PerformLayout();

        } 

        /// <summary>
        /// FilePatternDialog returns its pattern in IgnoreItem. Because the list is sorted, the new
        /// entry goes to its sorted position rather than the end.
        /// </summary>
        private void AddSolutionIgnoreList(object sender, EventArgs e) {
            using (FilePatternDialog ed = new FilePatternDialog()) {
                if (ed.ShowDialog(this) == DialogResult.OK) {
                    this.solutionIgnoreListBox.ListBox.Items.Add(ed.IgnoreItem);
                    this.propertiesChanged = true;
                }
            }
        }

        /// <summary>
        /// Works on SelectedIndex, which is the first selected row when several are selected.
        /// Writing the item back at that index replaces the old pattern.
        /// </summary>
        private void EditSolutionIgnoreList(object sender, EventArgs e) {
            using(FilePatternDialog ed = new FilePatternDialog()) {
                ed.IgnoreItem = this.solutionIgnoreListBox.ListBox.Items[this.solutionIgnoreListBox.ListBox.SelectedIndex] as string;
                if(ed.ShowDialog(this) == DialogResult.OK) {
                    this.solutionIgnoreListBox.ListBox.Items[this.solutionIgnoreListBox.ListBox.SelectedIndex] = ed.IgnoreItem;
                    this.propertiesChanged = true;
                }
            }
        }

        /// <summary>
        /// Asks for confirmation through NotificationService, with the wording chosen by how many
        /// rows are selected.
        /// </summary>
        private void RemoveSolutionIgnoreList(object sender, EventArgs e) {
            if(this.solutionIgnoreListBox.ListBox.SelectedIndices != null) {
                if(this.solutionIgnoreListBox.ListBox.SelectedIndices.Count > 0) {
                    string question = "Are you sure want to remove these file patterns?";
                    if(this.solutionIgnoreListBox.ListBox.SelectedIndices.Count == 1) {
                        question = "Are you sure want to remove this file pattern?";
                    }
                    NotificationService messageService = (NotificationService)ServiceManager.Services.GetService(typeof(NotificationService));
                    if(messageService.AskQuestion(this, question, "GhostDoc")) {
                        // The selected items are copied out first because removing items while
                        // looping over SelectedIndices would change that collection during the
                        // loop.
                        ArrayList selectedItems = new ArrayList();
                        //copy the array.
                        foreach(int i in this.solutionIgnoreListBox.ListBox.SelectedIndices) {
                            selectedItems.Add(this.solutionIgnoreListBox.ListBox.Items[i]);
                        }
                        foreach(object item in selectedItems) {
                            this.solutionIgnoreListBox.ListBox.Items.Remove(item);
                        }
                        this.propertiesChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Passes a snapshot of all current patterns, including unsaved ones, to the
        /// TestFilePatterns dialog and ignores its result.
        /// </summary>
        private void TestFilePatternButtonClick(object sender, EventArgs e) {
            string[] items = new string[this.solutionIgnoreListBox.ListBox.Items.Count];

            this.solutionIgnoreListBox.ListBox.Items.CopyTo(items, 0);
            List<string> list = new List<string>(items);
            using(TestFilePatterns dialog = new TestFilePatterns(list)) {
                DialogResult result = dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// The index check keeps a double-click on empty space, where SelectedIndex is -1, from
        /// reaching EditSolutionIgnoreList.
        /// </summary>
        private void solutionIgnoreListBox_DoubleClick(object sender, EventArgs e) {
            if(this.solutionIgnoreListBox.ListBox.SelectedIndex >= 0) {
                this.EditSolutionIgnoreList(sender, e);
            }
        }

        /// <summary>
        /// Wired to SelectedIndexChanged. Edit and Remove are enabled exactly when at least one
        /// item is selected.
        /// </summary>
        private void UpdateControls(object sender, EventArgs e) {
            this.buttonEditSolutionIgnoreList.Enabled = this.buttonRemoveSolutionIgnoreList.Enabled = (this.solutionIgnoreListBox.ListBox.SelectedItems != null && this.solutionIgnoreListBox.ListBox.SelectedItems.Count > 0);
        }


        /// <summary>
        /// Lays out the controls by hand, with each margin passed through ControlScale.DPI. For
        /// example, at 424x280, if DPI returns its argument unchanged, the group box becomes
        /// 406x260 and the list 312x208. The buttons sit at x=325 with tops at y 19, 49, 79 and
        /// 109, and the label top is at 232.
        /// </summary>
        private void SolitionIgnoreListPanel_Resize(object sender, EventArgs e) {
            this.groupBoxSolutionIgnoreList.Size = new Size(this.Width - this.groupBoxSolutionIgnoreList.Location.X, this.Height - ControlScale.DPI(20));

            this.solutionIgnoreListBox.Size = new Size(this.groupBoxSolutionIgnoreList.Width - this.solutionIgnoreListBox.Location.X - this.buttonAddSolutionIgnoreList.Width - ControlScale.DPI(12), this.groupBoxSolutionIgnoreList.Height - ControlScale.DPI(20) - ControlScale.DPI(32));

            this.buttonAddSolutionIgnoreList.Location = new Point(this.solutionIgnoreListBox.Location.X + this.solutionIgnoreListBox.Width + ControlScale.DPI(5), this.solutionIgnoreListBox.Location.Y - ControlScale.DPI(1));
            this.buttonEditSolutionIgnoreList.Location = new Point(this.solutionIgnoreListBox.Location.X + this.solutionIgnoreListBox.Width + ControlScale.DPI(5), this.buttonAddSolutionIgnoreList.Location.Y + this.buttonAddSolutionIgnoreList.Height + ControlScale.DPI(5));
            this.buttonRemoveSolutionIgnoreList.Location = new Point(this.solutionIgnoreListBox.Location.X + this.solutionIgnoreListBox.Width + ControlScale.DPI(5), this.buttonEditSolutionIgnoreList.Location.Y + this.buttonEditSolutionIgnoreList.Height + ControlScale.DPI(5));
            this.buttonTestPattern.Location = new Point(this.solutionIgnoreListBox.Location.X + this.solutionIgnoreListBox.Width + ControlScale.DPI(5), this.buttonRemoveSolutionIgnoreList.Location.Y + this.buttonRemoveSolutionIgnoreList.Height + ControlScale.DPI(5));
            this.labelIgnoreListWarning.Top = this.groupBoxSolutionIgnoreList.Height - ControlScale.DPI(28);
        } 

        /// <summary>
        /// Called by the hosting settings UI to commit the panel's changes.
        /// </summary>
        public new void Refresh() {
            if(this.propertiesChanged) {
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                // With no open solution there is nowhere to store the patterns, so pending edits
                // are left unsaved.
                if(projectService.CurrentOpenSolution == null) {
                    //do nothing 
                    return;
                }

                SolutionPropertyService properties = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));

                if(properties != null) {
                    string[] items = new String[this.solutionIgnoreListBox.ListBox.Items.Count];

                    this.solutionIgnoreListBox.ListBox.Items.CopyTo(items, 0);

                    // Joins the items with "|", the same separator InitializeData splits on. For
                    // example, two items "*.g.cs" and "*.xsd" are stored as "*.g.cs|*.xsd".
                    properties.SetProperty("ExcludeFilePatterns", string.Join("|", items));
                    // Makes the solution apply the new patterns to its project files as soon as
                    // they are saved.
                    projectService.CurrentOpenSolution.FilterProjectFilesByPatterns();
                }
            }
        }
        /// <summary>
        /// Fills the list from the stored property. It is called once, from the constructor.
        /// </summary>
        private void InitializeData() {

            // No row is selected yet, so nothing can be removed.
            this.buttonRemoveSolutionIgnoreList.Enabled = false;

            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            if(projectService.CurrentOpenSolution == null) {
                // Edit is not covered here. UpdateControls disables it anyway because the empty
                // list has no selection.
                this.buttonTestPattern.Enabled = this.buttonAddSolutionIgnoreList.Enabled = this.buttonRemoveSolutionIgnoreList.Enabled = this.solutionIgnoreListBox.Enabled = false;
                this.solutionIgnoreListBox.ListBox.Enabled = false;
            } else {
                SolutionPropertyService properties = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));

                if(properties != null) {
                    this.solutionIgnoreListBox.ListBox.Items.Clear();
                    string val = properties.GetProperty("ExcludeFilePatterns", String.Empty);
                    if(!String.IsNullOrEmpty(val)) {
                        // Split drops empty pieces and each piece is then trimmed. For example,
                        // "*.g.cs| *.xsd||" loads as two items, "*.g.cs" and "*.xsd".
                        string[] items = val.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if(items != null && items.Length > 0) {
                            foreach(string item in items) {
                                this.solutionIgnoreListBox.ListBox.Items.Add(item.Trim());
                            }
                        }
                    }
                }
            }
        }
        #endregion Methods 
    }
}
