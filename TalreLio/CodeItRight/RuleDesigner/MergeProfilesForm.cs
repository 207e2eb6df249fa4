/*
 * Shows two rule profiles side by side so rules can be copied between them and the changed profile
 * saved. Each profile combo box loads its profile into its own RuleGrid, and each grid is built by
 * merging its profile with the one opposite. Selecting, expanding or collapsing a row in one grid
 * mirrors the action on the same rule or category in the other grid. The grid flags
 * SuspendRefresh, AutoExpandGroups and HighlightColoredRows act as switches that stop handlers
 * from echoing those changes back and forth. Unsaved changes are detected from highlighted rows
 * and offered for saving before a profile switch or before the form closes.
 */
namespace TalreLio.CodeItRight.RuleDesigner
{
    #region Startup

    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    using Infragistics.Win;
    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinDataSource;
    using Infragistics.Win.UltraWinGrid;

    using TalreLio.CodeItRight.RulesEngine.Services;
    using TalreLio.Core.Services;
    using TalreLio.CodeItRight.Sdk.Core.Collections;
    using TalreLio.CodeItRight.Sdk.Core.Rules;

    using Holders;
    using NativeMethods = Holders.NativeMethods;

    #endregion

    /// <summary>
    /// Provides the tools to merge two profiles together.
    /// </summary>
    public sealed class MergeProfilesForm : Form
    {
        #region ------------------> Type Decls(Private)

        #region Nested Type: CancelableComboBox

        /// <summary>
        /// Custom combo-box that allow a cancel event when the SelectedIndex
        /// is changed.
        /// </summary>
        internal sealed class CancelableComboBox : ComboBox
        {
            #region --------------->  Data Members(Private)

            /// <summary>
            /// Index that was selected when the last change was accepted; it starts at -1 and is
            /// the value a cancelled change is rolled back to.
            /// </summary>
            private int _PreviousSelectedIndex;

            #endregion

            #region  ---------------------> Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="CancelableComboBox" /> class.
            /// </summary>
            public CancelableComboBox()
            {
                // Starting at -1, which no item has, means the first real selection always differs
                // and so always raises SelectionChanging.
                this.PreviousIndex = -1;
            }

            #endregion

            #region --------------> Event Decls(Public)

            /// <summary>
            /// Occurs before the selected index changes; the change can be cancelled.
            /// </summary>
            public event CancelEventHandler SelectionChanging;

            #endregion

            #region ---------------------> Properties(Public, Non-Ui, Non-Ui Model)

            /// <summary>
            /// Gets or sets the previous index.
            /// </summary>
            /// <value>The index of the previous.</value>
            [Browsable(false)]
            public int PreviousIndex
            {
                // Exposed so the form can read which profile's edits are still shown while a
                // change is pending, since SelectedIndex already holds the new value then.
                get
                {
                    return _PreviousSelectedIndex;
                }

                set
                {
                    _PreviousSelectedIndex = value;
                }
            }

            #endregion

            #region --------------------> Methods(Protected)

            /// <summary>
            /// Raises the <see cref="SelectionChanging" /> event.
            /// </summary>
            /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs" /> instance containing the event data.</param>
            protected void OnSelectionChanging(CancelEventArgs e)
            {
                // With no subscriber the change is never cancelled, because the args keep Cancel
                // false.
                if (this.SelectionChanging != null)
                {
                    SelectionChanging(this, e);
                }
            }

            /// <summary>
            /// Raises the <see cref="ComboBox.SelectedIndexChanged" /> event.
            /// </summary>
            protected override void OnSelectedIndexChanged(EventArgs e)
            {
                // Re-entry from the rollback below lands here with PreviousIndex equal to
                // SelectedIndex, so it ends without raising any event and cannot loop.
                if (this.PreviousIndex != this.SelectedIndex)
                {
                    // A fresh args object per change, so a Cancel set for an earlier change never
                    // carries over.
                    CancelEventArgs args = new CancelEventArgs();
                    this.OnSelectionChanging(args);

                    // The base event, and so the form's grid reload, runs only for accepted
                    // changes, and only after PreviousIndex has moved to the new index.
                    if (!args.Cancel)
                    {
                        this.PreviousIndex = this.SelectedIndex;
                        base.OnSelectedIndexChanged(e);
                        return;
                    }

                    // Rollback: for example moving from 3 to 5 and cancelling sets SelectedIndex
                    // back to 3; that nested call sees 3 equal to 3 and does nothing, so listeners
                    // never see index 5.
                    this.SelectedIndex = this.PreviousIndex;
                }
            }

            #endregion
        }

        #endregion

        #endregion

        #region --------------->  Data Members(Private)

        /// <summary>
        /// Placeholder added at index 0 of both combo boxes; choosing it loads an empty rule set
        /// for that side.
        /// </summary>
        private const string _NONE_SELECTED = "Select Profile from the list";

        /// <summary>
        /// Key of the top band that holds one row per rule; rows in any other band are child rows
        /// of a rule.
        /// </summary>
        private const string _UltraGridBand0Key = "Band 0";
        /// <summary>
        /// Grid name used by the shared handlers to tell which grid raised an event, so the
        /// opposite grid can be targeted.
        /// </summary>
        private const string _UltraGridLeftUltraGridKeyValue = "ProfileLeftUltraGrid";
        /// <summary>
        /// Name of the left open-profile button; OpenProfile_Click compares the sender's Name with
        /// it to pick the combo box to update.
        /// </summary>
        private const string _OpenProfileLeftUltraButton_Key = "OpenProfileLeftUltraButton";
        /// <summary>
        /// Column keys read from the grid's data rows: the rule name, its category used for
        /// group-by rows, and the row colour used to decide whether a row can be copied.
        /// </summary>
        private const string _Ruleproperty_Name = "Name";
        private const string _Ruleproperty_Category = "Category";
        private const string _Ruleproperty_Color = "Color";

        /// <summary>
        /// Owned by the components container, so disposing the form disposes it too.
        /// </summary>
        private System.Windows.Forms.ToolTip _ToolTip;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Left and right profile pickers; their SelectionChanging and SelectedIndexChanged events
        /// share one handler pair.
        /// </summary>
        private CancelableComboBox _ComboBoxLeft;
        private CancelableComboBox _ComboBoxRight;
        /// <summary>
        /// Left and right rule grids; every grid event handler is attached to both, and the
        /// handlers work out the opposite grid from the sender's Name.
        /// </summary>
        private RuleGrid _UltraGridLeft;
        private RuleGrid _UltraGridRight;

        /// <summary>
        /// Copy buttons move rows into the grid the arrow points to; their Enabled state is worked
        /// out by UpdateCopyButtonStates.
        /// </summary>
        private Infragistics.Win.Misc.UltraButton _CopySelectedToLeft;
        private Infragistics.Win.Misc.UltraButton _CopySelectedToRight;

        private ImageList _ImageList;

        /// <summary>
        /// Save buttons start disabled, are enabled by a copy into their grid, and are disabled
        /// again by a save or a grid reload.
        /// </summary>
        private Infragistics.Win.Misc.UltraButton _SaveLeft;
        private Infragistics.Win.Misc.UltraButton _SaveRight;
        private Infragistics.Win.Misc.UltraButton _OpenProfileLeft;
        private Infragistics.Win.Misc.UltraButton _OpenProfileRight;
        private Infragistics.Win.Misc.UltraButton _CopyAllToLeft;
        private Infragistics.Win.Misc.UltraButton _CopyAllToRight;

        #endregion

        #region  ---------------------> Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MergeProfilesForm" /> class.
        /// </summary>
        /// <param name="selectedProfile">The name of the selected profile.</param>
        public MergeProfilesForm(string selectedProfile)
        {
            // Must come first, because every later step uses controls it creates.
            this.InitializeComponent();
            this.Icon = ImageResources.MergeProfilesForm;

            // Runs the layout once for the starting size; after that the Resize event calls it.
            this.NotifyUi(this, EventArgs.Empty);

            // Filling the combo boxes sets their SelectedIndex, which raises the change events and
            // so loads both grids for the first time.
            this.FillProfileComboBox(selectedProfile);
        }

        #endregion

        #region --------------------> Methods(Protected)

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">A <see cref="System.Boolean" /> value indicating Whether the <see cref="System.Windows.Forms.Control" /> is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released, and only on an explicit Dispose, never from a
            // finalizer.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region --------------> Methods(Private)

        /// <summary>
        /// Creates and lays out the controls of the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfilesEditorForm));
            this.components = new System.ComponentModel.Container();
            this._ComboBoxLeft = new CancelableComboBox();
            this._ComboBoxRight = new CancelableComboBox();
            this._UltraGridLeft = new RuleGrid();
            this._UltraGridRight = new RuleGrid();
            this._CopySelectedToLeft = new Infragistics.Win.Misc.UltraButton();
            this._CopySelectedToRight = new Infragistics.Win.Misc.UltraButton();
            this._CopyAllToLeft = new Infragistics.Win.Misc.UltraButton();
            this._CopyAllToRight = new Infragistics.Win.Misc.UltraButton();
            this._OpenProfileLeft = new Infragistics.Win.Misc.UltraButton();
            this._OpenProfileRight = new Infragistics.Win.Misc.UltraButton();
            this._ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this._ImageList = new System.Windows.Forms.ImageList(this.components);
            this._SaveLeft = new Infragistics.Win.Misc.UltraButton();
            this._SaveRight = new Infragistics.Win.Misc.UltraButton();
            ((System.ComponentModel.ISupportInitialize)(this._UltraGridLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._UltraGridRight)).BeginInit();
            this.SuspendLayout();
            // 
            // _ComboBoxLeft
            // 
            this._ComboBoxLeft.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._ComboBoxLeft.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ComboBoxLeft.FormattingEnabled = true;
            this._ComboBoxLeft.Location = new System.Drawing.Point(12, 12);
            this._ComboBoxLeft.Name = "ProfileLeftComboBox";
            this._ComboBoxLeft.Size = new System.Drawing.Size(378, 21);
            this._ComboBoxLeft.TabIndex = 0;
            this._ComboBoxLeft.SelectedIndexChanged += new System.EventHandler(this.ProfileComboBox_SelectedIndexChanged);
            this._ComboBoxLeft.SelectionChanging += new System.ComponentModel.CancelEventHandler(this.ProfileComboBox_SelectionChanging);
            // 
            // _ComboBoxRight
            // 
            this._ComboBoxRight.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._ComboBoxRight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ComboBoxRight.FormattingEnabled = true;
            this._ComboBoxRight.Location = new System.Drawing.Point(471, 12);
            this._ComboBoxRight.Name = "ProfileRightComboBox";
            this._ComboBoxRight.Size = new System.Drawing.Size(380, 21);
            this._ComboBoxRight.TabIndex = 3;
            this._ComboBoxRight.SelectedIndexChanged += new System.EventHandler(this.ProfileComboBox_SelectedIndexChanged);
            this._ComboBoxRight.SelectionChanging += new System.ComponentModel.CancelEventHandler(this.ProfileComboBox_SelectionChanging);
            // 
            // _UltraGridLeft
            // 
            this._UltraGridLeft.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._UltraGridLeft.Location = new System.Drawing.Point(12, 39);
            this._UltraGridLeft.Name = "ProfileLeftUltraGrid";
            this._UltraGridLeft.Size = new System.Drawing.Size(378, 531);
            this._UltraGridLeft.TabIndex = 6;
            this._UltraGridLeft.Text = "ProfileLeftUltraGrid";
            this._UltraGridLeft.AfterRowExpanded += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.UltraGridLeft_AfterRowExpanded);
            this._UltraGridLeft.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.UltraGridLeft_AfterSelectChange);
            this._UltraGridLeft.AfterRowCollapsed += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.UltraGridLeft_AfterRowCollapsed);
            this._UltraGridLeft.BeforeRowExpanded += new Infragistics.Win.UltraWinGrid.CancelableRowEventHandler(this.UltraGridLeft_BeforeRowExpandCollapse);
            this._UltraGridLeft.BeforeRowCollapsed += new Infragistics.Win.UltraWinGrid.CancelableRowEventHandler(this.UltraGridLeft_BeforeRowExpandCollapse);
            this._UltraGridLeft.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.UltraGridLeft_DoubleClickRow);
            // 
            // _UltraGridRight
            // 
            this._UltraGridRight.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._UltraGridRight.Location = new System.Drawing.Point(471, 39);
            this._UltraGridRight.Name = "ProfileRightUltraGrid";
            this._UltraGridRight.Size = new System.Drawing.Size(378, 531);
            this._UltraGridRight.TabIndex = 7;
            this._UltraGridRight.Text = "ProfileRightUltraGrid";
            this._UltraGridRight.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.UltraGridLeft_AfterSelectChange);
            this._UltraGridRight.AfterRowExpanded += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.UltraGridLeft_AfterRowExpanded);
            this._UltraGridRight.AfterRowCollapsed += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.UltraGridLeft_AfterRowCollapsed);
            this._UltraGridRight.BeforeRowExpanded += new Infragistics.Win.UltraWinGrid.CancelableRowEventHandler(this.UltraGridLeft_BeforeRowExpandCollapse);
            this._UltraGridRight.BeforeRowCollapsed += new Infragistics.Win.UltraWinGrid.CancelableRowEventHandler(this.UltraGridLeft_BeforeRowExpandCollapse);
            this._UltraGridRight.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.UltraGridLeft_DoubleClickRow);
            // 
            // _CopySelectedToLeft
            // 
            this._CopySelectedToLeft.Location = new System.Drawing.Point(408, 233);
            this._CopySelectedToLeft.Name = "CopySelectedToLeftUltraButton";
            this._CopySelectedToLeft.Size = new System.Drawing.Size(40, 23);
            this._CopySelectedToLeft.TabIndex = 9;
            this._CopySelectedToLeft.Text = "<";
            this._ToolTip.SetToolTip(this._CopySelectedToLeft, "Copy Selected to Left");
            this._CopySelectedToLeft.Click += new System.EventHandler(this._CopySelectedToLeft_Click);
            // 
            // _CopySelectedToRight
            // 
            this._CopySelectedToRight.Location = new System.Drawing.Point(408, 278);
            this._CopySelectedToRight.Name = "CopySelectedToRightUltraButton";
            this._CopySelectedToRight.Size = new System.Drawing.Size(40, 23);
            this._CopySelectedToRight.TabIndex = 10;
            this._CopySelectedToRight.Text = ">";
            this._ToolTip.SetToolTip(this._CopySelectedToRight, "Copy Selected to Right");
            this._CopySelectedToRight.Click += new System.EventHandler(this._CopySelectedToRight_Click);
            // 
            // _CopyAllToLeft
            // 
            this._CopyAllToLeft.Enabled = false;
            this._CopyAllToLeft.Location = new System.Drawing.Point(408, 233);
            this._CopyAllToLeft.Name = "CopyToLeftUltraButton";
            this._CopyAllToLeft.Size = new System.Drawing.Size(40, 23);
            this._CopyAllToLeft.TabIndex = 8;
            this._CopyAllToLeft.Text = "<<";
            this._CopyAllToLeft.Click += new System.EventHandler(this.CopyAllToLeft_Click);
            this._ToolTip.SetToolTip(this._CopyAllToLeft, "Copy All to Left");
            // 
            // _CopyAllToRight
            // 
            this._CopyAllToRight.Enabled = false;
            this._CopyAllToRight.Location = new System.Drawing.Point(408, 278);
            this._CopyAllToRight.Name = "CopyToRightUltraButton";
            this._CopyAllToRight.Size = new System.Drawing.Size(40, 23);
            this._CopyAllToRight.TabIndex = 11;
            this._CopyAllToRight.Text = ">>";
            this._CopyAllToRight.Click += new System.EventHandler(this.CopyAllToRight_Click);
            this._ToolTip.SetToolTip(this._CopyAllToRight, "Copy All to Right");
            // 
            // _OpenProfileLeft
            // 
            this._OpenProfileLeft.Location = new System.Drawing.Point(392, 12);
            this._OpenProfileLeft.Name = "OpenProfileLeftUltraButton";
            this._OpenProfileLeft.Size = new System.Drawing.Size(27, 23);
            this._OpenProfileLeft.TabIndex = 1;
            this._OpenProfileLeft.Text = "...";
            this._OpenProfileLeft.Click += new System.EventHandler(this.OpenProfile_Click);
            // 
            // _OpenProfileRight
            // 
            this._OpenProfileRight.Location = new System.Drawing.Point(853, 12);
            this._OpenProfileRight.Name = "OpenProfileRightUltraButton";
            this._OpenProfileRight.Size = new System.Drawing.Size(27, 23);
            this._OpenProfileRight.TabIndex = 4;
            this._OpenProfileRight.Text = "...";
            this._OpenProfileRight.Click += new System.EventHandler(this.OpenProfile_Click);
            // 
            // _ImageList
            // 
            this._ImageList.ImageSize = new System.Drawing.Size(16, 16);
            this._ImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("MainImageList.ImageStream");
            this._ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _SaveLeft
            // 
            this._SaveLeft.AcceptsFocus = true;
            Infragistics.Win.Appearance saveLeftAppearance = new Infragistics.Win.Appearance();
            saveLeftAppearance.Image = this._ImageList.Images[2];
            this._SaveLeft.Appearance = saveLeftAppearance;
            this._SaveLeft.ShowOutline = false;
            this._SaveLeft.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Borderless;
            this._SaveLeft.Location = new System.Drawing.Point(408, 233);
            this._SaveLeft.Name = "SaveLeftUltraButton";
            this._SaveLeft.Size = new System.Drawing.Size(22, 23);
            this._SaveLeft.TabIndex = 2;
            this._SaveLeft.Text = "";
            this._SaveLeft.ShowFocusRect = false;
            this._ToolTip.SetToolTip(this._SaveLeft, "Save profile");
            this._SaveLeft.Enabled = false;
            this._SaveLeft.Click += new System.EventHandler(this.SaveLeft_Click);
            // 
            // _SaveRight
            // 
            this._SaveRight.AcceptsFocus = true;
            Infragistics.Win.Appearance saveRightAppearance = new Infragistics.Win.Appearance();
            saveRightAppearance.Image = this._ImageList.Images[2];
            this._SaveRight.Appearance = saveRightAppearance;
            this._SaveRight.ShowOutline = false;
            this._SaveRight.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Borderless;
            this._SaveRight.Location = new System.Drawing.Point(408, 278);
            this._SaveRight.Name = "SaveRightUltraButton";
            this._SaveRight.Size = new System.Drawing.Size(22, 23);
            this._SaveRight.TabIndex = 5;
            this._SaveRight.Text = "";
            this._SaveRight.Enabled = false;
            this._SaveRight.ShowFocusRect = false;
            this._ToolTip.SetToolTip(this._SaveRight, "Save profile");
            this._SaveRight.Click += new System.EventHandler(this.SaveRight_Click);
            // 
            // MergeProfilesForm
            // 
            this.ClientSize = new System.Drawing.Size(868, 612);
            this.Controls.Add(this._OpenProfileLeft);
            this.Controls.Add(this._OpenProfileRight);
            this.Controls.Add(this._CopySelectedToRight);
            this.Controls.Add(this._CopySelectedToLeft);
            this.Controls.Add(this._CopyAllToRight);
            this.Controls.Add(this._CopyAllToLeft);
            this.Controls.Add(this._UltraGridRight);
            this.Controls.Add(this._UltraGridLeft);
            this.Controls.Add(this._ComboBoxRight);
            this.Controls.Add(this._ComboBoxLeft);
            this.Controls.Add(this._SaveRight);
            this.Controls.Add(this._SaveLeft);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 500);
            this.Name = "MergeProfilesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Merge Profiles";
            this.Resize += new System.EventHandler(this.NotifyUi);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MergesProfiles_FormClosing);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            ((System.ComponentModel.ISupportInitialize)(this._UltraGridLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._UltraGridRight)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Saves the left profile.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void SaveLeft_Click(object sender, EventArgs e)
        {
            // Indexes 0 to 2 give an empty name; any higher index uses the combo box item text,
            // which is a profile name or a file path added by the open button.
            string profileName = _ComboBoxLeft.SelectedIndex > 2 ? _ComboBoxLeft.Items[_ComboBoxLeft.SelectedIndex].ToString() : string.Empty;
            // The right grid is passed as well so rows in it that match the saved changes can be
            // removed after the save.
            this.SaveGridProfile(profileName, _UltraGridLeft, _UltraGridRight);

            // Disabled once the save has run; another copy into the left grid enables it again.
            _SaveLeft.Enabled = false;

            // Layout is re-run after the button state changes, as in every other place that
            // toggles a save button.
            this.NotifyUi(this, EventArgs.Empty);
        }

        /// <summary>
        /// Saves the right profile.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void SaveRight_Click(object sender, EventArgs e)
        {
            // Mirror of SaveLeft_Click with the two sides swapped.
            string profileName = _ComboBoxRight.SelectedIndex > 2 ? _ComboBoxRight.Items[_ComboBoxRight.SelectedIndex].ToString() : string.Empty;
            this.SaveGridProfile(profileName, _UltraGridRight, _UltraGridLeft);

            _SaveRight.Enabled = false;

            this.NotifyUi(this, EventArgs.Empty);
        }

        /// <summary>
        /// Toggles the expansion of a double clicked rule row.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs" /> instance containing the event data.</param>
        private void UltraGridLeft_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            UltraGridRow row = e.Row;
            // Only rule rows toggle; child-band rows and group-by rows are ignored.
            if (row.Band.Key == _UltraGridBand0Key)
            {
                if (!(row is UltraGridGroupByRow))
                {
                    // Only the active row toggles, so a double-click that did not activate the row
                    // leaves it unchanged.
                    if (row.IsActiveRow)
                    {
                        row.Expanded = !row.Expanded;
                    }
                }
            }
        }

        /// <summary>
        /// Asks to save the modified profiles before the form closes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs" /> instance containing the event data.</param>
        private void MergesProfiles_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Returns false only when the user picks Cancel in the save prompt, which keeps the
            // form open.
            if (!PromptSaveModifiedProfiles())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Activates and selects a rule row before it is expanded or collapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinGrid.CancelableRowEventArgs" /> instance containing the event data.</param>
        private void UltraGridLeft_BeforeRowExpandCollapse(object sender, CancelableRowEventArgs e)
        {
            // Shared by both grids, so the target grid comes from the sender.
            RuleGrid grid = (RuleGrid)sender;
            if (e.Row != null)
            {
                if (e.Row.Band.Key == _UltraGridBand0Key)
                {
                    UltraGridRow row = e.Row;

                    // Clears whatever was selected before, so only the row being expanded or
                    // collapsed ends up selected.
                    this.CleanGrid(grid);
                    try
                    {
                        // While SuspendRefresh is false, UltraGridLeft_AfterSelectChange on this
                        // grid returns at once, so activating the row here does not mirror a
                        // selection onto the other grid.
                        grid.SuspendRefresh = false;

                        // The activation can fail to take hold, which is why ActiveRow is checked
                        // again before it is marked selected.
                        grid.ActiveRow = row;
                        if (grid.ActiveRow != null)
                        {
                            grid.ActiveRow.Selected = true;
                        }
                    }
                    finally
                    {
                        // Restored in finally so that an exception here cannot leave selection
                        // mirroring turned off for good.
                        grid.SuspendRefresh = true;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the selected to left.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void _CopySelectedToLeft_Click(object sender, EventArgs e)
        {
            // Lets pending messages, such as the button repaint, finish before the long copy
            // begins.
            Application.DoEvents();

            // Get the rows to copy
            UltraDataRow[] rows = _UltraGridRight.GetSelectedDataRows();

            // A null result means nothing is selected in the source grid, and the whole copy,
            // cursor change included, is skipped.
            if (rows != null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // The Win32 LockWindowUpdate call with the form handle stops the form
                    // repainting while rows change; passing IntPtr.Zero in the finally lets it
                    // repaint again.
                    NativeMethods.LockWindowUpdate(this.Handle);

                    // Both grids are muted: the target receives rows, and mirroring handlers on
                    // either grid would otherwise react to each row added or expanded.
                    this.SuspendGridEvents(_UltraGridLeft);
                    this.SuspendGridEvents(_UltraGridRight);

                    // Rows selected in the right grid are merged into the left grid.
                    _UltraGridLeft.UpdateRows(rows);

                    if (rows != null && rows.Length > 0)
                    {
                        // Enables the save button only the first time, so layout is not re-run on
                        // every later copy.
                        if (!_SaveLeft.Enabled)
                        {
                            _SaveLeft.Enabled = true;
                            this.NotifyUi(this, EventArgs.Empty);
                        }
                    }
                }
                finally
                {
                    this.ResumeGridEvents(_UltraGridLeft);
                    this.ResumeGridEvents(_UltraGridRight);

                    // Called by hand with the source grid once events are back on; it re-mirrors
                    // the right grid's selection onto the left and recomputes the copy buttons.
                    // The null args are never read by that handler.
                    this.UltraGridLeft_AfterSelectChange(_UltraGridRight, null);

                    // Unlocked last, after the re-selection, so the final state is painted in one
                    // pass.
                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Copies the selected to right.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void _CopySelectedToRight_Click(object sender, EventArgs e)
        {
            // Mirror of _CopySelectedToLeft_Click: rows selected on the left go to the right grid.
            Application.DoEvents();

            // Get the rows to copy
            UltraDataRow[] rows = _UltraGridLeft.GetSelectedDataRows();

            if (rows != null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    NativeMethods.LockWindowUpdate(this.Handle);

                    this.SuspendGridEvents(_UltraGridLeft);
                    this.SuspendGridEvents(_UltraGridRight);

                    // The right grid receives the left selection; both grids stay muted until the
                    // finally block.
                    _UltraGridRight.UpdateRows(rows);

                    if (rows != null && rows.Length > 0)
                    {
                        if (!_SaveRight.Enabled)
                        {
                            _SaveRight.Enabled = true;
                            this.NotifyUi(this, EventArgs.Empty);
                        }
                    }
                }
                finally
                {
                    this.ResumeGridEvents(_UltraGridLeft);
                    this.ResumeGridEvents(_UltraGridRight);

                    // Re-runs selection sync from the left grid, the source of this copy, to
                    // refresh mirroring and button states.
                    this.UltraGridLeft_AfterSelectChange(_UltraGridLeft, null);

                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Copies all to right.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void CopyAllToRight_Click(object sender, EventArgs e)
        {
            // Like the selected-row copy, but takes every row of the left grid.
            Application.DoEvents();

            // Get the rows to copy
            UltraDataRow[] rows = _UltraGridLeft.GetAllRows();

            if (rows != null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    NativeMethods.LockWindowUpdate(this.Handle);

                    this.SuspendGridEvents(_UltraGridLeft);
                    this.SuspendGridEvents(_UltraGridRight);

                    // Every row of the left grid is merged into the right one.
                    _UltraGridRight.UpdateRows(rows);

                    if (rows != null && rows.Length > 0)
                    {
                        if (!_SaveRight.Enabled)
                        {
                            _SaveRight.Enabled = true;
                            this.NotifyUi(this, EventArgs.Empty);
                        }
                    }
                }
                finally
                {
                    this.ResumeGridEvents(_UltraGridLeft);
                    this.ResumeGridEvents(_UltraGridRight);

                    // Instead of re-syncing the selection, the source grid jumps back to its first
                    // group after the bulk copy.
                    _UltraGridLeft.SelectFirstGroup();

                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Copies all to left.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void CopyAllToLeft_Click(object sender, EventArgs e)
        {
            // Mirror of CopyAllToRight_Click: every row of the right grid is merged into the left
            // one.
            Application.DoEvents();

            // Get the rows to copy
            UltraDataRow[] rows = _UltraGridRight.GetAllRows();

            if (rows != null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    NativeMethods.LockWindowUpdate(this.Handle);

                    this.SuspendGridEvents(_UltraGridLeft);
                    this.SuspendGridEvents(_UltraGridRight);

                    _UltraGridLeft.UpdateRows(rows);

                    if (rows != null && rows.Length > 0)
                    {
                        if (!_SaveLeft.Enabled)
                        {
                            _SaveLeft.Enabled = true;
                            this.NotifyUi(this, EventArgs.Empty);
                        }
                    }
                }
                finally
                {
                    this.ResumeGridEvents(_UltraGridLeft);
                    this.ResumeGridEvents(_UltraGridRight);

                    // The right grid, the source here, is reset to its first group.
                    _UltraGridRight.SelectFirstGroup();

                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Opens the profile_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OpenProfile_Click(object sender, EventArgs e)
        {
            // Disposed in the finally, whatever ShowDialog returns.
            OpenFileDialog openFileDialog = new OpenFileDialog();

            try
            {
                openFileDialog.Filter = "Profile Files (*.xml) | *.xml";
                openFileDialog.RestoreDirectory = true;
                openFileDialog.FilterIndex = 2;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.Multiselect = true;
                // Nothing changes unless the user confirms a file.
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    int index;

                    // Both open buttons share this handler; the sender's Name picks the side, and
                    // any sender other than the left button updates the right side.
                    if (string.Equals(((Control)sender).Name, _OpenProfileLeftUltraButton_Key))
                    {
                        // Looks for an item that already equals the chosen path, searching from
                        // past index 1.
                        index = _ComboBoxLeft.FindStringExact(openFileDialog.FileName, 1);
                        if (index == -1)
                        {
                            // A new path is appended to the end of the list, so it always gets an
                            // index above 2 and can later be saved to by name.
                            _ComboBoxLeft.Items.Add(openFileDialog.FileName);
                            index = _ComboBoxLeft.Items.Count - 1;
                        }

                        // Setting the index raises SelectionChanging and SelectedIndexChanged, so
                        // the user may be asked to save first and the grids then reload; choosing
                        // the entry already selected changes nothing.
                        _ComboBoxLeft.SelectedIndex = index;
                    }
                    else
                    {
                        index = _ComboBoxRight.FindStringExact(openFileDialog.FileName, 1);
                        if (index == -1)
                        {
                            _ComboBoxRight.Items.Add(openFileDialog.FileName);
                            index = _ComboBoxRight.Items.Count - 1;
                        }

                        _ComboBoxRight.SelectedIndex = index;
                    }
                }
            }
            finally
            {
                // The dialog was created before the try, so this check is always true here.
                if (openFileDialog != null)
                {
                    openFileDialog.Dispose();
                }
            }
        }

        /// <summary>
        /// Selects the matching rule or category in the other grid.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs" /> instance containing the event data.</param>
        private void UltraGridLeft_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            // Shared by both grids; the opposite grid is worked out from the sender's Name.
            RuleGrid grid = (RuleGrid)sender;

            // While SuspendRefresh is false this grid's selection is being changed by code, such
            // as a mirror or a copy, so the handler returns early and no echo reaches the other
            // grid.
            if (!grid.SuspendRefresh)
                return;

            if (grid.ActiveRow != null)
            {
                Selected selected = grid.Selected;
                // With more than one row selected there is no single matching row, so the other
                // grid's selection is simply cleared.
                if (selected != null && selected.Rows != null && selected.Rows.Count > 1)
                {
                    if (string.Equals(grid.Name, _UltraGridLeftUltraGridKeyValue))
                    {
                        this.CleanGrid(_UltraGridRight);
                    }
                    else
                    {
                        this.CleanGrid(_UltraGridLeft);
                    }
                }
                else
                {
                    // Rule rows and child rows come from UltraDataRow list objects; group-by rows
                    // do not, and are handled in the else-if branch below.
                    UltraDataRow ultraRow = grid.ActiveRow.ListObject as UltraDataRow;
                    if (ultraRow != null)
                    {
                        string name = null;
                        string category = null;

                        string key = ultraRow.Band.Key;
                        // Only rule rows give a name to match; a child-band row is replaced by
                        // selecting its parent rule row.
                        if (string.Equals(key, _UltraGridBand0Key))
                        {
                            name = ultraRow[_Ruleproperty_Name] as string;
                        }
                        else
                        {
                            // Selecting the parent changes the selection again, so this handler
                            // fires once more for the parent; returning here skips the button
                            // update for the child row.
                            grid.SelectRow(grid.ActiveRow.ParentRow);
                            return;
                        }

                        // The category stays null on this path, so SelectRuleRow matches by rule
                        // name only.
                        if (name != null)
                        {
                            if (string.Equals(grid.Name, _UltraGridLeftUltraGridKeyValue))
                            {
                                this.SelectRuleRow(_UltraGridRight, name, category);
                            }
                            else
                            {
                                this.SelectRuleRow(_UltraGridLeft, name, category);
                            }
                        }
                    }
                    else if (grid.ActiveRow is UltraGridGroupByRow)
                    {
                        // it is a group by row... get the first data row

                        UltraGridRow groupByUltraGridRow = grid.ActiveRow.GetChild(ChildRow.First);
                        // A group-by row has no list object of its own, so its category is read
                        // from its first child data row.
                        ultraRow = groupByUltraGridRow.ListObject as UltraDataRow;

                        if (string.Equals(grid.Name, _UltraGridLeftUltraGridKeyValue))
                        {
                            // Selecting the group in one grid selects every row of the same
                            // category in the other.
                            this.SelectCategoryRows(_UltraGridRight, ultraRow[_Ruleproperty_Category] as string);
                        }
                        else
                        {
                            this.SelectCategoryRows(_UltraGridLeft, ultraRow[_Ruleproperty_Category] as string);
                        }
                    }
                }
            }

            // Runs after any selection change that reaches this point, since the copy buttons
            // depend on what is selected in both grids.
            this.UpdateCopyButtonStates();
        }

        /// <summary>
        /// Collapses the matching rows in the other grid.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinGrid.RowEventArgs" /> instance containing the event data.</param>
        private void UltraGridLeft_AfterRowCollapsed(object sender, RowEventArgs e)
        {
            // Shared collapse handler; it collapses the rows matching the collapsed row in the
            // opposite grid.
            RuleGrid grid = (RuleGrid)sender;

            // HighlightColoredRows doubles as a guard here: it is false while a collapse is being
            // mirrored or rows are being loaded or copied, so the mirrored collapse does not
            // bounce back.
            if (!grid.HighlightColoredRows)
                return;

            if (grid.ActiveRow != null)
            {
                // The active row is used, and not e.Row, so the name comes from the row just
                // activated by the Before handler.
                UltraDataRow ultraRow = grid.ActiveRow.ListObject as UltraDataRow;
                if (ultraRow != null)
                {
                    string name = ultraRow[_Ruleproperty_Name] as string;
                    if (name != null)
                    {
                        // The sending grid's flag is cleared during the mirror; ModifyGrid clears
                        // the target grid's flag as well, so neither grid's handler reacts.
                        if (string.Equals(grid.Name, _UltraGridLeftUltraGridKeyValue))
                        {
                            try
                            {
                                _UltraGridLeft.HighlightColoredRows = false;
                                // false means collapse, and false for isGroupBy means the name is
                                // matched as a rule name.
                                this.ModifyGrid(_UltraGridRight, name, false, false);
                            }
                            finally
                            {
                                _UltraGridLeft.HighlightColoredRows = true;
                            }
                        }
                        else
                        {
                            try
                            {
                                _UltraGridRight.HighlightColoredRows = false;
                                this.ModifyGrid(_UltraGridLeft, name, false, false);
                            }
                            finally
                            {
                                _UltraGridRight.HighlightColoredRows = true;
                            }
                        }
                    }
                }
                else if (grid.ActiveRow is UltraGridGroupByRow)
                {
                    // it is a group by row... get the first data row

                    UltraGridRow groupByUltraGridRow = grid.ActiveRow.GetChild(ChildRow.First);
                    // Category of the first child row names the group to collapse in the other
                    // grid.
                    ultraRow = groupByUltraGridRow.ListObject as UltraDataRow;

                    if (string.Equals(grid.Name, _UltraGridLeftUltraGridKeyValue))
                    {
                        try
                        {
                            _UltraGridLeft.HighlightColoredRows = false;
                            // isGroupBy true makes the name a category, so the matching group row
                            // in the other grid is collapsed.
                            this.ModifyGrid(_UltraGridRight, ultraRow[_Ruleproperty_Category] as string, false, true);
                        }
                        finally
                        {
                            _UltraGridLeft.HighlightColoredRows = true;
                        }
                    }
                    else
                    {
                        try
                        {
                            _UltraGridRight.HighlightColoredRows = false;
                            this.ModifyGrid(_UltraGridLeft, ultraRow[_Ruleproperty_Category] as string, false, true);
                        }
                        finally
                        {
                            _UltraGridRight.HighlightColoredRows = true;
                        }
                    }
                }
            }
        }
    
        /// <summary>
        /// Expands the matching rows in the other grid.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Infragistics.Win.UltraWinGrid.RowEventArgs" /> instance containing the event data.</param>
        private void UltraGridLeft_AfterRowExpanded(object sender, RowEventArgs e)
        {
            // Mirror of the collapse handler for expansion, guarded by AutoExpandGroups instead of
            // HighlightColoredRows.
            RuleGrid grid = (RuleGrid)sender;
            // AutoExpandGroups is false while an expansion is being mirrored, loaded or copied,
            // which stops the other grid's mirrored expand from coming back here.
            if (!grid.AutoExpandGroups)
                return;

            if (grid.ActiveRow != null)
            {
                UltraDataRow ultraRow = grid.ActiveRow.ListObject as UltraDataRow;
                if (ultraRow != null)
                {
                    string name = ultraRow[_Ruleproperty_Name] as string;
                    if (name != null)
                    {
                        if (string.Equals(grid.Name, _UltraGridLeftUltraGridKeyValue))
                        {
                            try
                            {
                                // The sender's flag is cleared so the mirrored expand in the right
                                // grid cannot re-trigger the left grid.
                                _UltraGridLeft.AutoExpandGroups = false;
                                // true means expand; the name is matched as a rule name.
                                this.ModifyGrid(_UltraGridRight, name, true, false);
                            }
                            finally
                            {
                                _UltraGridLeft.AutoExpandGroups = true;
                            }
                        }
                        else
                        {
                            try
                            {
                                _UltraGridRight.AutoExpandGroups = false;
                                this.ModifyGrid(_UltraGridLeft, name, true, false);
                            }
                            finally
                            {
                                _UltraGridRight.AutoExpandGroups = true;
                            }
                        }
                    }
                }
                else if (grid.ActiveRow is UltraGridGroupByRow)
                {
                    // it is a group by row... get the first data row

                    UltraGridRow groupByUltraGridRow = grid.ActiveRow.GetChild(ChildRow.First);
                    // A group row expands the same category group in the other grid, found through
                    // its first child's category.
                    ultraRow = groupByUltraGridRow.ListObject as UltraDataRow;

                    if (string.Equals(grid.Name, _UltraGridLeftUltraGridKeyValue))
                    {
                        try
                        {
                            _UltraGridLeft.AutoExpandGroups = false;
                            // Expands the group with the same category in the right grid.
                            this.ModifyGrid(_UltraGridRight, ultraRow[_Ruleproperty_Category] as string, true, true);
                        }
                        finally
                        {
                            _UltraGridLeft.AutoExpandGroups = true;
                        }
                    }
                    else
                    {
                        try
                        {
                            _UltraGridRight.AutoExpandGroups = false;
                            this.ModifyGrid(_UltraGridLeft, ultraRow[_Ruleproperty_Category] as string, true, true);
                        }
                        finally
                        {
                            _UltraGridRight.AutoExpandGroups = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the profile combo box.
        /// </summary>
        /// <param name="selectedProfile">The selected profile.</param>
        private void FillProfileComboBox(string selectedProfile)
        {
            // get the profile names...
            IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
            // Without the profile service the combo boxes stay as they are and no grid is loaded
            // from here.
            if (profileService != null)
            {
                // Both lists are cleared so that a repeated call does not duplicate entries.
                _ComboBoxLeft.Items.Clear();
                _ComboBoxRight.Items.Clear();

                //Fill the combo box with the profile names.
                int orginalComboBoxCount = _ComboBoxLeft.Items.Add(_NONE_SELECTED);
                // Index 0 of each list is the placeholder, so profile name k ends up at combo
                // index k + 1.
                int originalRightComboBoxCount = _ComboBoxRight.Items.Add(_NONE_SELECTED);

                // Both combo boxes get the same names in the same order, so equal indexes mean the
                // same profile on both sides.
                string[] profileNames = profileService.GetProfileNames();
                if (profileNames != null)
                {
                    for (int i = 0, tempLength = profileNames.Length; i < tempLength; i++)
                    {
                        // The indexes returned by Add are not used; the position follows from the
                        // order of adding.
                        int addIndex = _ComboBoxLeft.Items.Add(profileNames[i]);
                        int RightAddIndex = _ComboBoxRight.Items.Add(profileNames[i]);
                    }
                }

                //Update the selected profile...
                int selectedIndex = profileNames != null ? Array.IndexOf<string>(profileNames, selectedProfile) : -1;

                // Example: names A, B, C and selectedProfile B give IndexOf 1, so the left box
                // selects index 2; a name not in the list gives -1, so the placeholder at 0 is
                // selected.
                _ComboBoxLeft.SelectedIndex = selectedIndex >= 0 ? selectedIndex + 1 : 0;
                // The right side always starts on the placeholder, which loads an empty rule set.
                _ComboBoxRight.SelectedIndex = 0; 
            }
        }

        /// <summary>
        /// Lays out the controls for the current size of the form.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void NotifyUi(object sender, EventArgs e)
        {
            // Uses the outer size of the form, borders included, so every offset below is measured
            // against that.
            int formWidth = this.Size.Width;
            int formHeight = this.Size.Height;

            int saveLeftWidth = _SaveLeft.Width;

            // Left combo width is half the form less the 31-pixel centre gap, its left edge, the
            // open button's 27 pixels and the save button; with a 900-pixel form, left edge 12 and
            // save width 22: 450 - 31 - 12 - 27 - 22 = 358.
            _ComboBoxLeft.Size = new Size((formWidth / 2) - 31 - _ComboBoxLeft.Location.X - 27 - saveLeftWidth, _ComboBoxLeft.Height);
            // The open button sits 1 pixel past the combo box's right edge and 1 pixel higher; in
            // the example it is at x = 12 + 358 + 1 = 371, and the save button follows it at 371 +
            // 27 = 398.
            _OpenProfileLeft.Location = new Point(_ComboBoxLeft.Location.X + _ComboBoxLeft.Width + 1, _ComboBoxLeft.Location.Y - 1);
            _SaveLeft.Location = new Point(_OpenProfileLeft.Location.X + _OpenProfileLeft.Width, _ComboBoxLeft.Location.Y - 1);

            // Left grid spans from its left edge to the centre gap and down to 12 pixels from the
            // bottom; in the example its width is 450 - 31 - 12 = 407.
            _UltraGridLeft.Size = new Size((formWidth / 2) - 31 - _UltraGridLeft.Location.X, formHeight - _UltraGridLeft.Location.Y - 12);

            // The right column starts 31 pixels past the centre, at x = 481 in the 900-pixel
            // example, so both columns keep the same gap to the middle.
            _ComboBoxRight.Location = new Point((formWidth / 2) + 31, _ComboBoxRight.Location.Y);
            _UltraGridRight.Location = new Point((formWidth / 2) + 31, _UltraGridRight.Location.Y);

            int saveRightWidth = _SaveRight.Width;

            // Right combo fills up to a 12-pixel margin less the open and save buttons: 900 - 481
            // - 12 - 27 - 22 = 358, the same as the left one.
            _ComboBoxRight.Size = new Size(formWidth - _ComboBoxRight.Location.X - 12 - 27 - saveRightWidth, _ComboBoxRight.Height);
            _OpenProfileRight.Location = new Point(_ComboBoxRight.Location.X + _ComboBoxRight.Width + 1, _ComboBoxRight.Location.Y - 1);
            _SaveRight.Location = new Point(_OpenProfileRight.Location.X + _OpenProfileRight.Width, _ComboBoxRight.Location.Y - 1);

            _UltraGridRight.Size = new Size(formWidth - _UltraGridRight.Location.X - 12, formHeight - _UltraGridRight.Location.Y - 12);

            // The copy buttons form a centred column: with a 600-pixel height and 23-pixel
            // buttons, CopySelectedToLeft sits at y = 300 - 11 - 20 = 269 and CopyAllToLeft one
            // button height plus 5 pixels above it, at y = 241.
            _CopyAllToLeft.Location = new Point((formWidth / 2) - (_CopySelectedToLeft.Width / 2), (formHeight / 2) - (_CopySelectedToLeft.Height / 2) - 20 - 5 - _CopySelectedToLeft.Height);
            _CopySelectedToLeft.Location = new Point((formWidth / 2) - (_CopySelectedToLeft.Width / 2), (formHeight / 2) - (_CopySelectedToLeft.Height / 2) - 20);

            // Below the centre: CopySelectedToRight at y = 300 - 11 + 20 = 309 and CopyAllToRight
            // at 309 + 5 + 23 = 337 in the same example, all at x = 450 - 20 = 430.
            _CopySelectedToRight.Location = new Point((formWidth / 2) - (_CopySelectedToRight.Width / 2), (formHeight / 2) - (_CopySelectedToRight.Height / 2) + 20);
            _CopyAllToRight.Location = new Point((formWidth / 2) - (_CopySelectedToRight.Width / 2), (formHeight / 2) - (_CopySelectedToRight.Height / 2) + 20 + 5 + _CopySelectedToRight.Height);
        }

        /// <summary>
        /// Asks to save the modified profiles before the selected profile changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs" /> instance containing the event data.</param>
        private void ProfileComboBox_SelectionChanging(object sender, CancelEventArgs e)
        {
            // Raised by either combo box before its change is accepted; Cancel makes the combo box
            // roll back to its previous index.
            if (!PromptSaveModifiedProfiles())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Reloads the grids after the selected profile changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void ProfileComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs only for accepted changes, and both grids reload whichever side changed,
            // because each grid is merged against the other profile.
            this.UpdateGrids();
        }

        /// <summary>
        /// Updates the grids.
        /// </summary>
        private void UpdateGrids()
        {
            // Lets the combo box finish closing and repainting before the slow reload.
            Application.DoEvents();

            // Reloading replaces any copied rows, so nothing remains to save on either side.
            _SaveLeft.Enabled = false;
            _SaveRight.Enabled = false;
           
            this.NotifyUi(this, EventArgs.Empty);

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Form painting is locked during the load and unlocked in the outer finally.
                NativeMethods.LockWindowUpdate(this.Handle);

                // Each side is merged with the other: the left data source is built from the left
                // profile and compared with the right one, and the reverse for the right side.
                RuleDataSource leftProfile = FillDataGrid(_ComboBoxLeft, _ComboBoxRight);
                RuleDataSource rightProfile = FillDataGrid(_ComboBoxRight, _ComboBoxLeft);

                try
                {
                    // Events are muted per grid while its rules load, so expand and select
                    // handlers do not mirror half-loaded rows.
                    this.SuspendGridEvents(_UltraGridLeft);
                    _UltraGridLeft.LoadRules(leftProfile);
                }
                finally
                {
                    this.ResumeGridEvents(_UltraGridLeft);
                }

                try
                {
                    this.SuspendGridEvents(_UltraGridRight);
                    _UltraGridRight.LoadRules(rightProfile);
                }
                finally
                {
                    this.ResumeGridEvents(_UltraGridRight);
                }

                // Both grids move to their first group; the right grid's selection is then
                // cleared, leaving only the left selection shown.
                _UltraGridRight.SelectFirstGroup();
                _UltraGridLeft.SelectFirstGroup();

                _UltraGridRight.ClearGridSelection();

                // The copy buttons are recomputed here only when both sides show the same entry;
                // otherwise they keep their state until the next selection change.
                if (_ComboBoxLeft.SelectedIndex == _ComboBoxRight.SelectedIndex)
                {
                    UpdateCopyButtonStates();
                }
            }
            finally
            {
                NativeMethods.LockWindowUpdate(IntPtr.Zero);
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Updates the copy button states.
        /// </summary>
        private void UpdateCopyButtonStates()
        {
            // A side whose combo box is at index 0, 1 or 2 never accepts copies; this matches the
            // rule in the save handlers that those indexes have no saveable name.
            if (_ComboBoxLeft.SelectedIndex == 0 || _ComboBoxLeft.SelectedIndex == 1 || _ComboBoxLeft.SelectedIndex == 2)
            {
                _CopySelectedToLeft.Enabled = false;
                _CopyAllToLeft.Enabled = false;
            }
            else
            {
                // Copying into the left grid depends on the rows of the right grid, which is the
                // source for the left-pointing buttons.
                CheckCopyUltraGridToUltraButton(_UltraGridRight, _CopySelectedToLeft);
                CheckCopyUltraGridToUltraButtonAll(_UltraGridRight, _CopyAllToLeft);
            }

            // Same rule for the right side, with the left grid as source.
            if (_ComboBoxRight.SelectedIndex == 0 || _ComboBoxRight.SelectedIndex == 1 || _ComboBoxRight.SelectedIndex == 2)
            {
                _CopySelectedToRight.Enabled = false;
                _CopyAllToRight.Enabled = false;
            }
            else
            {
                CheckCopyUltraGridToUltraButton(_UltraGridLeft, _CopySelectedToRight);
                CheckCopyUltraGridToUltraButtonAll(_UltraGridLeft, _CopyAllToRight);
            }
        }

        /// <summary>
        /// Checks the copy ultra grid to ultra button.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="copyUltraButton">The copy ultra button.</param>
        private void CheckCopyUltraGridToUltraButton(UltraGrid grid, UltraButton copyUltraButton)
        {
            // Starts disabled and becomes enabled only if a selected row qualifies.
            bool enabled = false;
            Selected selected = grid.Selected;

            if (selected != null)
            {
                if (selected.Rows != null)
                {
                    //Rows are selected..
                    if (selected.Rows.Count > 0)
                    {
                        // A selection led by a group-by row keeps the button disabled; only rule
                        // and child data rows count.
                        if (!(selected.Rows[0] is UltraGridGroupByRow))
                        {
                            enabled = false;

                            SelectedRowsCollection selectedRows = selected.Rows;
                            int count = selectedRows.Count;
                            // Stops at the first row whose colour is neither ControlLightLight nor
                            // ControlDark; for example three selected rows coloured ControlDark,
                            // ControlDark and another colour enable the button on the third row.
                            for (int i = 0; i < count; i++)
                            {
                                UltraGridRow row = selectedRows[i];
                                UltraDataRow ultraRow = row.ListObject as UltraDataRow;

                                if (ultraRow != null)
                                {
                                    // The Color column must hold a Color value; the direct cast
                                    // requires it for every data row checked.
                                    Color colorOfRow = (Color)ultraRow[_Ruleproperty_Color];

                                    if (!SystemColors.Equals(colorOfRow, SystemColors.ControlLightLight))
                                    {
                                        if (!SystemColors.Equals(colorOfRow, SystemColors.ControlDark))
                                        {
                                            enabled = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Enabled is written only when it changes, which avoids needless repaints.
            if (copyUltraButton.Enabled != enabled)
            {
                copyUltraButton.Enabled = enabled;
            }
        }

        /// <summary>
        /// Checks the copy ultra grid to ultra button all.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="copyUltraButton">The copy ultra button.</param>
        private void CheckCopyUltraGridToUltraButtonAll(UltraGrid grid, UltraButton copyUltraButton)
        {
            bool enabled = false;
            // Checks every non-group-by row of the grid, not just the selection, for the copy-all
            // button.
            UltraGridRow[] allRows = grid.Rows.GetAllNonGroupByRows();

            if (allRows != null)
            {
                if (allRows.Length > 0)
                {
                    UltraGridRow[] rowsCollection = allRows;
                    // The first row decides: if it is a group-by row the button stays disabled.
                    if (rowsCollection[0] is UltraGridGroupByRow)
                    {
                        enabled = false;
                    }
                    else
                    {
                        enabled = false;
                        // Same colour test as the selected-row check: any row coloured other than
                        // ControlLightLight and ControlDark enables copy-all.
                        for (int i = rowsCollection.Length, j = 0; j < i; j++)
                        {
                            UltraGridRow row = rowsCollection[j];
                            UltraDataRow ultraRow = row.ListObject as UltraDataRow;
                            if (ultraRow != null)
                            {
                                Color colorOfRow = (Color)ultraRow[_Ruleproperty_Color];
                                if (!SystemColors.Equals(colorOfRow, SystemColors.ControlLightLight))
                                {
                                    if (!SystemColors.Equals(colorOfRow, SystemColors.ControlDark))
                                    {
                                        enabled = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // As above, Enabled is only written on a real change.
            if (copyUltraButton.Enabled != enabled)
            {
                copyUltraButton.Enabled = enabled;
            }
        }

        /// <summary>
        /// Clears the selection of the grid.
        /// </summary>
        /// <param name="grid">The grid.</param>
        private void CleanGrid(RuleGrid grid)
        {
            try
            {
                // SuspendRefresh is set false while clearing so that this grid's selection handler
                // does not mirror the empty selection onto the other grid.
                grid.SuspendRefresh = false;
                grid.ClearGridSelection();
            }
            finally
            {
                // Always set back to true afterwards, which is the state in which the handlers
                // respond.
                grid.SuspendRefresh = true;
            }
        }

        /// <summary>
        /// Selects the rule row with the given name.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="ruleName">Name of the rule.</param>
        /// <param name="category">The category, or <c>null</c>.</param>
        private void SelectRuleRow(RuleGrid grid, string ruleName, string category)
        {
            try
            {
                grid.SuspendRefresh = false;

                // Finds the rule row by name; when the name is not present, the result is passed
                // on to SelectRow unchecked.
                UltraGridRow row = grid.FindRow(ruleName);
                // A category narrows the match to the rule row under that category, starting from
                // the row found by name.
                if (category != null)
                {
                    row = grid.FindRuleRow(category, row);
                }

                // Runs with SuspendRefresh false, so the selection this sets is not mirrored back
                // to the grid that asked for it.
                grid.SelectRow(row);
            }
            finally
            {
                grid.SuspendRefresh = true;
            }
        }

        /// <summary>
        /// Selects the rows of a category.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="categoryName">Name of the category.</param>
        private void SelectCategoryRows(RuleGrid grid, string categoryName)
        {
            try
            {
                // Muted in the same way as SelectRuleRow, so selecting a whole category does not
                // trigger a mirror back.
                grid.SuspendRefresh = false;

                grid.SelectRowsByCategory(categoryName);
            }
            finally
            {
                grid.SuspendRefresh = true;
            }
        }

        /// <summary>
        /// Gets the ultra grid row by category.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <returns></returns>
        private UltraGridRow GetUltraGridRowByCategory(RuleGrid grid, string categoryName)
        {
            UltraGridRow[] allrows = null;
            // Copies the top-level rows into an array; with no row collection the array stays null
            // and is passed on as is.
            if (grid.Rows != null)
            {
                allrows = new UltraGridRow[grid.Rows.Count];
                grid.Rows.CopyTo(allrows, 0);
            }

            // Lookup is handed to the grid's category search over that array.
            return grid.FindRowByCategory(categoryName, allrows);
        }

        /// <summary>
        /// Builds the merged grid data for the source profile.
        /// </summary>
        /// <param name="sourceProfile">The source combo box.</param>
        /// <param name="destinationProfile">The destination combo box.</param>
        private RuleDataSource FillDataGrid(ComboBox sourceProfile, ComboBox destinationProfile)
        {
            RuleDataSource sourceRules = null;
            RuleDataSource destinationRules = null;

            IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
            if (profileService != null)
            {
                // The placeholder at index 0 gives an empty rule collection, so that side shows
                // nothing of its own.
                if (sourceProfile.SelectedIndex == 0)
                {
                    sourceRules = RuleGrid.BuildFromRules(new RulesCollection());
                }
                else
                {
                    // A negative index gives an empty name for the service lookup.
                    string source = sourceProfile.SelectedIndex >= 0 ? sourceProfile.Items[sourceProfile.SelectedIndex].ToString() : string.Empty;
                    // The combo box text is first taken as a profile name known to the service.
                    RulesCollection collectionLeft = profileService.GetProfileRuleInstances(source);
                    // For index 3 and above a missing profile falls back to loading the text as a
                    // file path, which covers entries added by the open button; indexes 1 and 2
                    // get no such fallback.
                    if (sourceProfile.SelectedIndex > 2 && collectionLeft == null)
                    {
                        // The fallback uses the combo box Text, which for a DropDownList is the
                        // selected item's text.
                        if (File.Exists(sourceProfile.Text))
                        {
                            collectionLeft = profileService.GetProfileRuleInstancesFromFile(sourceProfile.Text);
                        }
                    }
                    // Built even when no collection was found, so a null collection reaches
                    // BuildFromRules.
                    sourceRules = RuleGrid.BuildFromRules(collectionLeft);
                }

                // Same steps for the opposite profile, which the source is compared against.
                if (destinationProfile.SelectedIndex == 0)
                {
                    destinationRules = RuleGrid.BuildFromRules(new RulesCollection());
                }
                else
                {
                    string destination = destinationProfile.SelectedIndex >= 0 ? destinationProfile.Items[destinationProfile.SelectedIndex].ToString() : string.Empty;
                    RulesCollection collectionRight = profileService.GetProfileRuleInstances(destination);
                    if (destinationProfile.SelectedIndex > 2 && collectionRight == null)
                    {
                        if (File.Exists(destinationProfile.Text))
                        {
                            collectionRight = profileService.GetProfileRuleInstancesFromFile(destinationProfile.Text);
                        }
                    }
                    destinationRules = RuleGrid.BuildFromRules(collectionRight);
                }
            }

            // Merging needs both sides; with no profile service neither is built and the grid
            // receives null.
            if (sourceRules != null && destinationRules != null)
            {
                // The result holds the source rows merged with the destination rows and is loaded
                // into the source grid.
                return RuleGrid.MergeRows(sourceRules, destinationRules);
            }
            return null;
        }

        /// <summary>
        /// Expands or collapses the matching rows of the specified grid.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="name">The rule or category name.</param>
        /// <param name="expanded">if set to <c>true</c> the rows are expanded.</param>
        /// <param name="isGroupBy">if set to <c>true</c> [is group by].</param>
        private void ModifyGrid(RuleGrid grid, string name, bool expanded, bool isGroupBy)
        {
            try
            {
                // Only the flag for the action being mirrored is cleared: AutoExpandGroups for an
                // expand, HighlightColoredRows for a collapse; this stops the target grid's own
                // handler from mirroring back.
                if (expanded)
                    grid.AutoExpandGroups = false;
                else
                    grid.HighlightColoredRows = false;

                // isGroupBy tells the grid whether name is a category, which targets group rows,
                // or a rule name.
                grid.SetRowsExpanded(name, expanded, isGroupBy);
            }
            finally
            {
                // The flag is set back to true, not to its earlier value, so this must not run
                // while the grid is meant to stay muted.
                if (expanded)
                    grid.AutoExpandGroups = true;
                else
                    grid.HighlightColoredRows = true;
            }
        }

        /// <summary>
        /// Applies the expansion state of the selected rows to the specified grid.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="selectedRows">The selected rows.</param>
        private void SyncExpandedRows(RuleGrid grid, SelectedRowsCollection selectedRows)
        {
            // Each selected data row pushes its expanded state to the same-named rule in the
            // target grid; group-by rows have no data row and are skipped.
            if (selectedRows != null)
            {
                for (int i = selectedRows.Count, j = 0; j < i; j++)
                {
                    UltraGridRow row = selectedRows[j];
                    UltraDataRow ultraRow = row.ListObject as UltraDataRow;
                    if (ultraRow != null)
                    {
                        // The direct cast requires the Name column to hold a string or null.
                        string name = (string)ultraRow[_Ruleproperty_Name];
                        // Goes through ModifyGrid, so the target grid's matching mirror handler
                        // stays quiet while the state is applied.
                        this.ModifyGrid(grid, name, row.Expanded, false);
                    }
                }
            }
        }

        /// <summary>
        /// Re-enables the events of the grid.
        /// </summary>
        /// <param name="grid">The grid.</param>
        private void ResumeGridEvents(RuleGrid grid)
        {
            // Undoes SuspendGridEvents; each call must be paired with one suspend, because every
            // resume attaches the Before handler once more and a double resume would make it run
            // twice per event.
            grid.SuspendRefresh = true;
            // The same handler pair that InitializeComponent attaches, restored after being
            // detached.
            grid.BeforeRowExpanded += new CancelableRowEventHandler(this.UltraGridLeft_BeforeRowExpandCollapse);
            grid.BeforeRowCollapsed += new CancelableRowEventHandler(this.UltraGridLeft_BeforeRowExpandCollapse);
            // Both guard flags go back to true, so expand, collapse and highlight mirroring work
            // again.
            grid.AutoExpandGroups = true;
            grid.HighlightColoredRows = true;
        }

        /// <summary>
        /// Disables the events of the grid.
        /// </summary>
        /// <param name="grid">The grid.</param>
        private void SuspendGridEvents(RuleGrid grid)
        {
            // SuspendRefresh false turns off selection mirroring from this grid.
            grid.SuspendRefresh = false;
            // Detaching with a new delegate removes the existing subscription, because delegates
            // to the same method on the same object compare equal.
            grid.BeforeRowExpanded -= new CancelableRowEventHandler(this.UltraGridLeft_BeforeRowExpandCollapse);
            grid.BeforeRowCollapsed -= new CancelableRowEventHandler(this.UltraGridLeft_BeforeRowExpandCollapse);
            grid.AutoExpandGroups = false;
            grid.HighlightColoredRows = false;
        }

        #endregion

        #region --------------------> Methods(Private i.e. Saving Profiles for both grids)

        /// <summary>
        /// Asks the user to save the modified profiles.
        /// </summary>
        /// <returns><c>false</c> if the user cancelled; otherwise <c>true</c>.</returns>
        private bool PromptSaveModifiedProfiles()
        {
            // PreviousIndex rather than SelectedIndex is read because this runs from
            // SelectionChanging, before PreviousIndex moves to the new index; the prompt must name
            // the profile whose edits are still in the grid. Indexes 0 to 2 give an empty name
            // and are never offered for saving.
            string leftName = _ComboBoxLeft.PreviousIndex > 2 ? _ComboBoxLeft.Items[_ComboBoxLeft.PreviousIndex].ToString() : string.Empty;
            // Same rule for the right side: no name unless its previous index is above 2.
            string rightName = _ComboBoxRight.PreviousIndex > 2 ? _ComboBoxRight.Items[_ComboBoxRight.PreviousIndex].ToString() : string.Empty;

            // A side counts as modified when its grid still has a highlighted row, that is, a
            // copied row not yet saved.
            bool leftModified = _UltraGridLeft.HasHighlightedRow();
            bool rightModified = _UltraGridRight.HasHighlightedRow();

            string[] modifiedProfiles = null;
            ArrayList profileList = new ArrayList();

            // Only a modified side with a non-empty name is offered; changes in a placeholder side
            // or at index 1 or 2 are never prompted for.
            if (leftModified && leftName != null)
            {
                if (leftName.Length > 0)
                {
                    profileList.Add(leftName);
                }
            }

            if (rightModified && rightName != null)
            {
                if (rightName.Length > 0)
                {
                    profileList.Add(rightName);
                }
            }

            // The array is always created, so the prompt shows only when the list has at least one
            // name.
            modifiedProfiles = new string[profileList.Count];
            profileList.CopyTo(modifiedProfiles);

            if (modifiedProfiles != null && modifiedProfiles.Length > 0)
            {
                // The dialog is given the candidate names, and ModifiedProfiles returns the ones
                // the user chose to save.
                SaveModifiedProfiles dialog = new SaveModifiedProfiles(modifiedProfiles);
                try
                {
                    DialogResult result = dialog.ShowDialog(this);
                    // Yes saves the chosen profiles; Cancel stops the pending action; any other
                    // result lets it go on without saving.
                    if (result == DialogResult.Yes)
                    {
                        modifiedProfiles = dialog.ModifiedProfiles;
                        if (modifiedProfiles != null)
                        {
                            // Each chosen name is matched back to a side by comparing it with the
                            // names worked out above.
                            for (int i = modifiedProfiles.Length, j = 0; j < i; j++)
                            {
                                string profileName = modifiedProfiles[j];
                                // The left side is checked first, so a name equal to both sides'
                                // names is saved from the left grid.
                                if (string.Equals(profileName, leftName))
                                {
                                    this.SaveGridProfile(profileName, _UltraGridLeft, _UltraGridRight);
                                    _SaveLeft.Enabled = false;
                                }
                                else if (string.Equals(profileName, rightName))
                                {
                                    this.SaveGridProfile(profileName, _UltraGridRight, _UltraGridLeft);
                                    _SaveRight.Enabled = false;
                                }
                            }
                        }

                        // Layout is re-run because save buttons may have been disabled.
                        this.NotifyUi(this, EventArgs.Empty);
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        // Cancel makes the close or the profile change stop: the caller sets
                        // e.Cancel.
                        return false;
                    }
                }
                finally
                {
                    if (dialog != null)
                    {
                        dialog.Dispose();
                    }
                }
            }

            // Reached when nothing was modified, after a Yes, or after any result other than
            // Cancel.
            return true;
        }

        /// <summary>
        /// Saves the changed rules of a grid into the named profile.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="sourceGrid">The grid holding the changed rules.</param>
        /// <param name="otherGrid">The other grid.</param>
        private void SaveGridProfile(string name, RuleGrid sourceGrid, RuleGrid otherGrid)
        {
            // Only the coloured rows, those changed by copies, are written; with no such rows
            // nothing is saved.
            UltraDataRow[] rows = sourceGrid.GetColoredRows();
            if (rows != null)
            {
                IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
                if (profileService != null)
                {
                    // Each row's Tag is taken as the rule it carries.
                    RulesCollection rules = this.GetRulesOnly(rows);
                    if (rules != null)
                    {
                        // Loads the current profile by name; when the name is a file path the
                        // service lookup can fail, and the file is read instead.
                        RulesCollection profileRules = profileService.GetProfileRuleInstances(name);
                        if (profileRules == null)
                        {
                            if (File.Exists(name))
                            {
                                profileRules = profileService.GetProfileRuleInstancesFromFile(name);
                            }
                        }

                        // Without an existing profile the changed rules are not merged in, and the
                        // service is handed that null collection.
                        if (profileRules != null)
                        {
                            this.UpdateRuleProperties(profileRules, rules);
                        }

                        // Saves the whole updated profile under the same name, not just the
                        // changed rules.
                        profileService.SaveProfile(name, profileRules);
                        // After the save, rows coloured ControlDark leave the saved grid and rows
                        // coloured ControlLightLight leave the other grid, so HasHighlightedRow no
                        // longer reports these changes.
                        sourceGrid.RemoveRowsWithColor(SystemColors.ControlDark);
                        otherGrid.RemoveRowsWithColor(SystemColors.ControlLightLight);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the rule properties.
        /// </summary>
        /// <param name="sourceCollection">The source collection.</param>
        /// <param name="destinationCollection">The destination collection.</param>
        private void UpdateRuleProperties(RulesCollection sourceCollection, RulesCollection destinationCollection)
        {
            // Despite the parameter names, sourceCollection is the profile being updated and
            // destinationCollection holds the changed rules.
            for (int i = destinationCollection.Count, j = 0; j < i; j++)
            {
                IRule tempRule = destinationCollection[j];

                // Rules are matched by name: for example, a profile with A and B and changes B'
                // and C ends up as A, B', C, with B replaced in place and C appended.
                int index = sourceCollection.GetIndexByRuleName(tempRule.Name);
                if (index >= 0)
                {
                    // Replacing keeps the rule's position in the profile.
                    sourceCollection[index] = tempRule;
                }
                else
                {
                    // Rules the profile did not have go on the end in the order they arrive.
                    sourceCollection.Add(tempRule);
                }
            }
        }

        /// <summary>
        /// Gets the rules only.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns></returns>
        private RulesCollection GetRulesOnly(UltraDataRow[] row)
        {
            // A null array gives an empty collection, not null.
            RulesCollection ruleCollection = new RulesCollection();
            if (row != null)
            {
                for (int i = row.Length, j = 0; j < i; j++)
                {
                    UltraDataRow tempRow = row[j];
                    // The row's Tag is cast with as, so a row whose Tag is not an IRule adds null.
                    ruleCollection.Add(tempRow.Tag as IRule);
                }
            }

            // The rules come back in the same order as the rows.
            return ruleCollection;
        }

        #endregion
    }
}
