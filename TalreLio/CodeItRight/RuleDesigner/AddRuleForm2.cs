/*
 * Shows a modal dialog where the user picks one rule to add. Each rule appears in the grid once
 * for every category it reports, grouped and sorted by category, with a box that filters by name
 * and a panel that shows details of the selected rule. The constructor only stores the rule
 * collections; Load fills the grid from fullRules, applies the sorting and selects the first rule
 * row. OK copies the active row's rule and category into SelectedRule and SelectedCategory and
 * sets DialogResult.OK. The hide checkbox swaps fullRules for a reduced list and restores it
 * through existingRules, and the grid layout is kept as Base64 text in the property service
 * between openings.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

using TalreLio.CodeItRight.Gui;
using System.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.RuleDesigner
{
    /// <summary>
    ///     Class which implements the the Add Rule UI screen.
    /// </summary>
    public sealed class AddRuleForm2 : Form
    {
        #region Private fields
        /// <summary>
        /// The same text is the prompt above the filter box and the warning shown when OK is
        /// pressed with no rule row active.
        /// </summary>
        private const string searchRuleLabel = "&Start typing to search or select a Rule from the list:";

        private Infragistics.Win.Misc.UltraButton cancelBtn;
        private Infragistics.Win.Misc.UltraButton okBtn;
        private System.Windows.Forms.CheckBox hideRulesInProfileCheckBox;
        private FlatTextBox filterTextBox;
        private Infragistics.Win.UltraWinGrid.UltraGrid parametersUltraGrid;
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.ImageList treeImageList;
        private FlatPanel infoPanel;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label nameValueLabel;
        private System.Windows.Forms.Label categoryLabel;
        private System.Windows.Forms.Label categoryValueLabel;
        private System.Windows.Forms.Label authorLabel;
        private System.Windows.Forms.Label authorValueLabel;
        private System.Windows.Forms.Label propertiesLabel;
        private System.Windows.Forms.Label propertiesValueLabel;

        /// <summary>
        /// Holds the list that fullRules had before the hide checkbox was ticked, so that unticking
        /// it can put that list back.
        /// </summary>
        private RulesCollection existingRules;
        /// <summary>
        /// The collection the grid is currently built from; the hide checkbox replaces it, and
        /// PopulateParametersGrid reads it.
        /// </summary>
        private RulesCollection fullRules;
        /// <summary>
        /// Rules already associated with the rule set; RuleExists matches against them by ID when
        /// the hide checkbox is ticked.
        /// </summary>
        private RulesCollection associatedRules;
        /// <summary>
        /// Stays null unless OK is pressed on a rule row; okBtn_Click sets it together with
        /// selectedCategory.
        /// </summary>
        private IRule selectedRule;
        private string selectedCategory;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Becomes true once a stored layout has been loaded; from then on InitializeLayout returns
        /// at once, so its setup runs only until that first success.
        /// </summary>
        private bool columnsAutoSized;
        /// <summary>
        /// Cleared by Load after it adds the Name sort, or by LoadColumnLayout when a stored layout
        /// is applied, so in both cases the Name sort key is not added again.
        /// </summary>
        private bool firstLoad = true;
        #endregion

        #region Constructor and dispose
        /// <summary>
        ///     Creates a new instance of the Add Rule form.
        /// </summary>
        /// <param name="rules">A collection of rules to be displayed in the UI.</param>
        /// <param name="currentRules"> collection of rules current associated with a rule set.</param>
        public AddRuleForm2(RulesCollection rules, RulesCollection currentRules, Icon formIcon, ImageList treeImagelist)
        {
            // The image list is stored before InitializeComponent runs, so it is already set while
            // the controls are built.
            treeImageList = treeImagelist;
            InitializeComponent();
            this.Icon = formIcon;
            // The collections are only stored here; the grid is filled in Load, so they must be
            // passed in before the form is shown.
            fullRules = rules;
            associatedRules = currentRules;
        }

        /// <summary>
        ///     Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///     <b>true</b> if managed resources should be disposed; otherwise, <b>false</b>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on an explicit Dispose, not from the
            // finalizer path; the base class still runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            //Tell the base class we are handling the dispose.
            base.Dispose(disposing);
        }
        #endregion

        #region Public properties

        /// <summary>
        ///     Gets the selected rule in the form.
        /// </summary>
        public IRule SelectedRule
        {
            get
            {
                return selectedRule;
            }
        }

        /// <summary>
        ///     Gets the selected category in the form.
        /// </summary>
        public string SelectedCategory
        {
            get
            {
                return selectedCategory;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        ///     Initialize the control
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            cancelBtn = new Infragistics.Win.Misc.UltraButton();
            okBtn = new Infragistics.Win.Misc.UltraButton();
            hideRulesInProfileCheckBox = new System.Windows.Forms.CheckBox();
            filterTextBox = new FlatTextBox();
            parametersUltraGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            infoLabel = new System.Windows.Forms.Label();
            infoPanel = new FlatPanel();
            nameLabel = new System.Windows.Forms.Label();
            nameValueLabel = new System.Windows.Forms.Label();
            categoryLabel = new System.Windows.Forms.Label();
            categoryValueLabel = new System.Windows.Forms.Label();
            authorLabel = new System.Windows.Forms.Label();
            authorValueLabel = new System.Windows.Forms.Label();
            propertiesLabel = new System.Windows.Forms.Label();
            propertiesValueLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.parametersUltraGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelBtn
            // 
            this.cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(321, 529);
            this.cancelBtn.Name = "CancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(74, 25);
            this.cancelBtn.TabIndex = 4;
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            
            // 
            // okBtn
            // 
            this.okBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okBtn.Location = new System.Drawing.Point(237, 529);
            this.okBtn.Name = "OKButton";
            this.okBtn.Size = new System.Drawing.Size(74, 25);
            this.okBtn.TabIndex = 3;
            this.okBtn.Text = "OK";
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // infoLabel
            // 
            this.infoLabel.AutoSize = true;
            this.infoLabel.Location = new System.Drawing.Point(8, 41);
            this.infoLabel.Name = "InfoLabel";
            this.infoLabel.Size = new System.Drawing.Size(318, 24);
            this.infoLabel.TabIndex = 1;
            this.infoLabel.Text = searchRuleLabel;
            
            // hideRulesInProfileCheckBox
            //
			this.hideRulesInProfileCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.hideRulesInProfileCheckBox.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.hideRulesInProfileCheckBox.Location = new System.Drawing.Point(10, 12);
            this.hideRulesInProfileCheckBox.Name = "HideRulesInProfileCheckBox";
            this.hideRulesInProfileCheckBox.Size = new System.Drawing.Size(400, 21);
            this.hideRulesInProfileCheckBox.TabIndex = 5;
            this.hideRulesInProfileCheckBox.Text = "&Hide Rules in the Profile";
            this.hideRulesInProfileCheckBox.Click += new System.EventHandler(this.HideRulesInProfileCheckBox_Click);
            
            // 
            // filterTextBox
            // 
            this.filterTextBox.Location = new System.Drawing.Point(10, 61);
            this.filterTextBox.Name = "FilterTextBox";
            this.filterTextBox.Size = new System.Drawing.Size(614, 22);
            this.filterTextBox.TabIndex = 2;            
            this.filterTextBox.TextBox.Text = "";            
            this.filterTextBox.TextBox.Enter += new EventHandler(filterTextBox_Enter);
            this.filterTextBox.TextBox.TextChanged += new EventHandler(FilterTextBoxTextChanged);
            
            // 
            // parametersUltraGrid
            // 
            this.parametersUltraGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.parametersUltraGrid.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.parametersUltraGrid.Location = new System.Drawing.Point(10, 87);
            this.parametersUltraGrid.Name = "parametersUltraGrid";
            this.parametersUltraGrid.Size = new System.Drawing.Size(614, 338);
            this.parametersUltraGrid.TabIndex = 2;
            this.parametersUltraGrid.InitializeLayout += new InitializeLayoutEventHandler(this.parametersUltraGrid_InitializeLayout);
            this.parametersUltraGrid.InitializeGroupByRow += new Infragistics.Win.UltraWinGrid.InitializeGroupByRowEventHandler(this.parametersUltraGrid_InitializeGroupByRow);
            this.parametersUltraGrid.AfterSelectChange += new AfterSelectChangeEventHandler(this.parametersUltraGrid_AfterSelectChange);
            
            // 
            // nameLabel
            // 
            nameLabel.AutoSize = true;
            nameLabel.Location = new System.Drawing.Point(5, 5);
            nameLabel.Name = "NameLabel";
            nameLabel.Size = new System.Drawing.Size(318, 16);
            nameLabel.TabIndex = 3;
            nameLabel.Text = "&Name:";
            // 
            // nameValueLabel
            // 
            nameValueLabel.Location = new System.Drawing.Point(90, 5);
            nameValueLabel.Name = "NameInfoLabel";
            nameValueLabel.Size = new System.Drawing.Size(500, 16);
            nameValueLabel.TabIndex = 4;
            nameValueLabel.Text = "";
            // 
            // categoryLabel
            // 
            categoryLabel.AutoSize = true;
            categoryLabel.Location = new System.Drawing.Point(5, 25);
            categoryLabel.Name = "CategoryLabel";
            categoryLabel.Size = new System.Drawing.Size(318, 16);
            categoryLabel.TabIndex = 5;
            categoryLabel.Text = "&Category:";
            // 
            // categoryValueLabel
            // 
            categoryValueLabel.Location = new System.Drawing.Point(90, 25);
            categoryValueLabel.Name = "CategoryInfoLabel";
            categoryValueLabel.Size = new System.Drawing.Size(500, 16);
            categoryValueLabel.TabIndex = 6;
            categoryValueLabel.Text = "";
            // 
            // authorLabel
            // 
            authorLabel.AutoSize = true;
            authorLabel.Location = new System.Drawing.Point(5, 45);
            authorLabel.Name = "AuthorLabel";
            authorLabel.Size = new System.Drawing.Size(318, 16);
            authorLabel.TabIndex = 5;
            authorLabel.Text = "&Author:";
            // 
            // authorValueLabel
            // 
            authorValueLabel.Location = new System.Drawing.Point(90, 45);
            authorValueLabel.Name = "AuthorInfoLabel";
            authorValueLabel.Size = new System.Drawing.Size(500, 16);
            authorValueLabel.TabIndex = 6;
            authorValueLabel.Text = "";
            // 
            // propertiesLabel
            // 
            propertiesLabel.AutoSize = true;
            propertiesLabel.Location = new System.Drawing.Point(5, 65);
            propertiesLabel.Name = "PropertiesLabel";
            propertiesLabel.Size = new System.Drawing.Size(318, 16);
            propertiesLabel.TabIndex = 7;
            propertiesLabel.Text = "&Properties:";
            // 
            // propertiesValueLabel
            // 
            propertiesValueLabel.Location = new System.Drawing.Point(90, 65);
            propertiesValueLabel.Name = "PropertiesInfoLabel";
            propertiesValueLabel.Size = new System.Drawing.Size(500, 15);
            propertiesValueLabel.TabIndex = 8;
            propertiesValueLabel.Text = "";
            // 
            // infoPanel
            // 
            infoPanel.Location = new System.Drawing.Point(10, 430);
            infoPanel.Name = "InfoPanel";
            infoPanel.Size = new System.Drawing.Size(614, 90);
            infoPanel.TabIndex = 1;
            
            // 
            // infoPanel.Panel
            // 
            infoPanel.Panel.Controls.Add(nameLabel);
            infoPanel.Panel.Controls.Add(nameValueLabel);
            infoPanel.Panel.Controls.Add(categoryLabel);
            infoPanel.Panel.Controls.Add(categoryValueLabel);
            infoPanel.Panel.Controls.Add(authorLabel);
            infoPanel.Panel.Controls.Add(authorValueLabel);
            infoPanel.Panel.Controls.Add(propertiesLabel);            
            infoPanel.Panel.Controls.Add(propertiesValueLabel);



            this.CancelButton = this.cancelBtn;
            this.AcceptButton = this.okBtn;
            this.ClientSize = new System.Drawing.Size(633, 563);
            this.Controls.Add(hideRulesInProfileCheckBox);
			this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.filterTextBox);
            this.Controls.Add(this.parametersUltraGrid);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.infoPanel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AddRuleForm";
            this.Text = "Add Rule";
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(AddRuleForm_Load);
            this.Closing += new CancelEventHandler(AddRuleForm_Closing);
            this.StartPosition = FormStartPosition.CenterParent;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);

            ((System.ComponentModel.ISupportInitialize)(this.parametersUltraGrid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Control's event handling code

        /// <summary>
        /// When ticked, the current list is kept in existingRules and replaced by a list of the
        /// rules in fullRules whose ID is not in associatedRules. For example, with fullRules A, B,
        /// C and B associated, the grid shows A and C. The new list is filled only when the profile
        /// service, its current profile, that profile's rule instances and fullRules are all
        /// present; otherwise the grid is emptied. Unticking restores the kept list, and either way
        /// the grid is rebuilt.
        /// </summary>
        private void HideRulesInProfileCheckBox_Click(object sender, EventArgs e)
        {
            if (hideRulesInProfileCheckBox.Checked)
            {                
                existingRules = fullRules;
                RulesCollection rules = new RulesCollection();
                IProfileService proService = ServiceManager.Services.GetService(typeof(IProfileService)) as IProfileService;
                if (proService != null)
                {
                    if (proService.CurrentProfile != null)
                    {
                        // The profile's rule instances are looked up by the display name of the
                        // current profile; a null result leaves the new list empty.
                        RulesCollection profileRules =  proService.GetProfileRuleInstances(proService.CurrentProfile.DisplayName);
                        if (profileRules != null && fullRules != null)
                        {
                            int count = fullRules.Count;
                            for (int i = 0; i < count; i++)
                            {
                                IRule rule = fullRules[i];
                                if (!RuleExists(rule, associatedRules))
                                {
                                    rules.Add(rule);
                                }
                            }                            
                        }
                    }
                }
                // fullRules is replaced even when no rule was added, so the grid can end up with
                // no rows.
                fullRules = rules;
            }
            else 
            {
                fullRules = existingRules;
            }
            
            // Rebuilding assigns a new data source, so any previous selection in the grid is lost.
            PopulateParametersGrid();
        }

        /// <summary>
        /// Does nothing when no rules were passed. Otherwise it fills the grid, expands every row,
        /// groups by Category, adds a Name sort only on the first load without a stored layout,
        /// sizes the Name and Date columns to the visible rows, and selects the first rule row.
        /// </summary>
        private void AddRuleForm_Load(object sender, EventArgs e)
        {
            if (fullRules != null)
            {
                PopulateParametersGrid();
                parametersUltraGrid.Rows.ExpandAll(true);

                UltraGridBand band = parametersUltraGrid.DisplayLayout.Bands[0];
                // The third argument makes Category a group-by column, ascending, so the top-level
                // rows become one group row per category.
                band.SortedColumns.Add("Category", false, true);
                if (firstLoad)
                {
                    // A second, non-grouping sort key orders the rules by name, ascending, inside
                    // each category group.
                    band.SortedColumns.Add("Name", false, false);
                    firstLoad = false;
                }

                band.Columns["Name"].PerformAutoResize(PerformAutoSizeType.VisibleRows);
                band.Columns["Date"].PerformAutoResize(PerformAutoSizeType.VisibleRows);
                // The selection is made after grouping and sorting so that "first" means the first
                // rule in the displayed order.
                SelectFirstRow();
            }
        }

        /// <summary>
        /// Runs on every close, whether by OK, Cancel or the window's close button. It clears the
        /// name filter first and then stores the grid layout.
        /// </summary>
        private void AddRuleForm_Closing(object sender, CancelEventArgs e)
        {
            parametersUltraGrid.DisplayLayout.Bands[0].ColumnFilters["Name"].FilterConditions.Clear();
            SaveGridLayout();
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            // The button also carries DialogResult.Cancel, so the dialog reports Cancel when it
            // closes this way.
            this.Close();
        }

        #region Filter textbox

        private void filterTextBox_Enter(object sender, EventArgs e)
        {
            // When the box already holds text, entering it selects that text so the next keystroke
            // replaces the whole filter.
            if (filterTextBox.TextBox.Text.Length > 0)
            {
                filterTextBox.TextBox.SelectAll();
            }
        }

        /// <summary>
        /// Each change rebuilds the Name filter from scratch: existing conditions are cleared and,
        /// when the text is not empty, one Contains condition is added. Typing "ana" keeps only the
        /// rows whose Name contains "ana"; clearing the box shows every row again.
        /// </summary>
        private void FilterTextBoxTextChanged(Object sender, EventArgs e)
        {
            UltraGridBand band = parametersUltraGrid.DisplayLayout.Bands[0];
            band.ColumnFilters["Name"].FilterConditions.Clear();

            string filter = filterTextBox.TextBox.Text;
            if (band.ColumnFilters != null)
            {
                if (band.ColumnFilters.Count > 0 && filter != null)
                {
                    if (filter.Length > 0)
                    {
                        band.ColumnFilters["Name"].FilterConditions.Add(FilterComparisionOperator.Contains, filter);
                    }
                }
            }
        }
        #endregion Filter Text Box

        #region UltraGrid events
        private void parametersUltraGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // Once a stored layout has been applied, later layout events leave the grid exactly as
            // that layout set it.
            if (columnsAutoSized)
                return;

            UltraGridLayout layout = e.Layout;
            UltraGridBand band = layout.Bands[0];

            #region Load Layout
            if (!columnsAutoSized)
            {
                // True only when a non-blank stored layout was found and loaded without an
                // exception; on false the default setup below still runs, and this event will try
                // loading again next time.
                columnsAutoSized = LoadColumnLayout();
                if (columnsAutoSized)
                {
                    parametersUltraGrid.DisplayLayout.Bands[0].ColumnFilters["Name"].FilterConditions.Clear();
                }

            }
            #endregion Load Layout

            #region Layout
            layout.TabNavigation = TabNavigation.NextControl;
            layout.Scrollbars = Scrollbars.Both;
            layout.MaxColScrollRegions = 1;
            layout.MaxRowScrollRegions = 1;
            #endregion
            #region columns

            // The Rule column comes from the row objects and holds the rule itself; it is hidden,
            // and the detail panel and OK read the rule through ListObject instead.
            band.Columns["Rule"].Hidden = true;

            #region Name column

            UltraGridColumn column = band.Columns["Name"];
            column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;

            column.Format = "g";
            column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            column.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;

            column.Header.Caption = "Name";
            column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;

            column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;

            column.Header.Enabled = true;

            // Width and MinWidth are starting sizes; AutoFitStyle.ResizeAllColumns below stretches
            // the columns to the grid's width.
            column.Width = 180;
            column.MinWidth = 100;
            #endregion
            #region Category column


            column = band.Columns["Category"];
            column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;

            column.Format = "g";
            column.Header.Caption = "Category";
            column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            column.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            column.CellAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
            column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
            column.Width = 100;
            column.MinWidth = 80;
            #endregion
            #region Date column

            column = band.Columns["Date"];
            column.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            // Dates are shown as month, day and four-digit year, for example 03/07/2024.
            column.Format = "MM/dd/yyyy";
            column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            column.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;

            column.Header.Caption = "Date";
            column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;

            column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;

            column.Header.Enabled = true;

            column.Width = 80;
            column.MinWidth = 60;
            #endregion

            #endregion
            #region column positions

            // Puts the visible columns in the order Name, Date, Category; the Rule column is
            // hidden and takes no visible place.
            band.Columns["Name"].Header.VisiblePosition = 1;
            band.Columns["Date"].Header.VisiblePosition = 2;
            band.Columns["Category"].Header.VisiblePosition = 3;

            band.ColHeadersVisible = true;
            #endregion column positions
            #region styles

            layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            layout.ViewStyle = ViewStyle.SingleBand;
            // The outlook group-by style is what allows the Category grouping added in Load. The
            // group-by box is hidden further down, so the user cannot drag columns in or out of
            // the grouping.
            layout.ViewStyleBand = ViewStyleBand.OutlookGroupBy;

            layout.GroupByBox.Appearance.BackColor = System.Drawing.Color.White;
            layout.GroupByBox.Appearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
            layout.GroupByBox.BandLabelBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            layout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Dashed;
            layout.GroupByBox.ShowBandLabels = ShowBandLabels.All;
            layout.GroupByBox.Hidden = true;

            layout.Override.HeaderAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
            // Clicking a header sorts by that column alone, which replaces the sort keys that Load
            // set.
            layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;

            band.Override.RowAppearance.BackColor = System.Drawing.Color.White;
            band.Override.RowAlternateAppearance.BackColor = System.Drawing.SystemColors.Window;

            layout.ScrollStyle = ScrollStyle.Immediate;
            // One row at a time can be selected, and cells cannot be; together with
            // CellClickAction.RowSelect, clicking any cell selects its whole row.
            band.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            band.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;

            layout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Solid;
            layout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Solid;
            layout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            layout.Override.CellClickAction = CellClickAction.RowSelect;

            layout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
            layout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Free;

            layout.RowConnectorStyle = RowConnectorStyle.Dotted;
            layout.RowConnectorColor = System.Drawing.SystemColors.Window;

            // Cells are read-only; rows can be chosen but not edited or deleted.
            layout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;

            parametersUltraGrid.TabStop = true;
            Infragistics.Win.Appearance layoutAppearance = new Infragistics.Win.Appearance();

            layoutAppearance.ForeColor = System.Drawing.SystemColors.WindowText;
            layoutAppearance.BackColor = System.Drawing.SystemColors.Window;

            layout.Appearance = layoutAppearance;
            #endregion

            for (int i = 0; i < band.Columns.Count; i++)
            {
                UltraGridColumn col = band.Columns[i];
                col.Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            }

            band.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
            // Rows are fixed at the header's height, with a minimum of 12 pixels.
            band.Override.DefaultRowHeight = band.Header.Height;
            band.Override.MinRowHeight = 12;
            band.ColHeaderLines = 1;
            // The Name conditions are joined with Or; FilterTextBoxTextChanged never adds more
            // than one condition, so a row shows when its name contains the typed text.
            band.ColumnFilters["Name"].LogicalOperator = Infragistics.Win.UltraWinGrid.FilterLogicalOperator.Or;


        }

        private void parametersUltraGrid_InitializeGroupByRow(object sender, Infragistics.Win.UltraWinGrid.InitializeGroupByRowEventArgs e)
        {
            // For Category group rows, the group caption shows only the category value itself.
            if (string.Compare(e.Row.Column.Key, "Category") == 0)
            {
                e.Row.Description = e.Row.Value.ToString();
            }

            if (e.Row.IsGroupByRow)
            {
                // Each group-by row is expanded as soon as it is created, so regrouping or
                // refiltering never leaves categories folded.
                e.Row.Expanded = true;
            }
        }

        /// <summary>
        ///     Called when the selection has changed in the grid.  Shows the details of the active rule.
        /// </summary>
        /// <param name="sender">The object which triggered the event.</param>
        /// <param name="e">A <see cref="AfterSelectChangeEventArgs"/> instance containing the event's data.</param>
        private void parametersUltraGrid_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            // Only rows whose list object is an AddRuleDataSource update the panel, so moving onto
            // a group row leaves the previous details in place. The author shows "N/A" when empty.
            // The properties line lists the public instance properties that can be read and
            // written, carry ConfigurablePropertyAttribute (inherited ones included) and are not
            // predefined, joined with ", ". For example, two such properties X and Y show as "X,
            // Y", and none shows "N/A".
            if (parametersUltraGrid.ActiveRow != null)
            {
                AddRuleDataSource rd = parametersUltraGrid.ActiveRow.ListObject as AddRuleDataSource;
                if (rd != null)
                {
                    IRule rule = rd.Rule;
                   
                    nameValueLabel.Text = rule.Name;
                   
                    // This shows the rule's own Category, which can differ from the category of
                    // the selected row when a rule belongs to several categories.
                    categoryValueLabel.Text = rule.Category.ToString();


                    if (rule.Author == null || rule.Author.Length == 0)
                    {
                        authorValueLabel.Text = "N/A";
                    }
                    else
                    {
                        authorValueLabel.Text = rule.Author;
                    }

                    StringBuilder sb = new StringBuilder();
                    Type type = rule.GetType();
                    PropertyInfo [] pi = type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    for (int i = 0, count = pi.Length; i < count; ++i)
                    {
                        PropertyInfo p = pi[i];
                        if (p.CanRead && p.CanWrite)
                        {
                            object [] attributes = p.GetCustomAttributes(typeof(ConfigurablePropertyAttribute), true);
                            if (attributes != null && attributes.Length > 0)
                            {
                                // Only the first matching attribute on a property is checked for
                                // IsPredefinedProperty.
                                ConfigurablePropertyAttribute cpa = (ConfigurablePropertyAttribute)attributes[0];
                                if (!cpa.IsPredefinedProperty)
                                {
                                    if (sb.Length > 0)
                                        sb.Append(", ");
                                    sb.Append(p.Name);
                                }
                            }
                        }
                    }
                    
                    if (sb.Length > 0)
                    {
                        propertiesValueLabel.Text = sb.ToString();
                    } 
                    else
                    {
                        propertiesValueLabel.Text = "N/A";
                    }
                }
            }
        }
        #endregion

        #region Event handling methods
        /// <summary>
        ///     Called when the 'OK' button is clicked.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">A <see cref="EventArgs"/> instance containing the event's data.</param>
        private void okBtn_Click(object sender, EventArgs e)
        {
            // A choice is accepted only when the active row holds an AddRuleDataSource. A group
            // row, or no active row, shows the warning and keeps the dialog open.
            if (parametersUltraGrid.ActiveRow != null)
            {
                AddRuleDataSource rd = parametersUltraGrid.ActiveRow.ListObject as AddRuleDataSource;
                if (rd != null)
                {
                    IRule r = rd.Rule;
                    // The category is taken from the chosen row, not from the rule, so a rule
                    // listed under several categories returns the one the user clicked.
                    selectedCategory = rd.Category;
                    this.DialogResult = DialogResult.OK;
                    selectedRule = r;
                    // Closing raises the Closing handler, which saves the grid layout before the
                    // dialog returns.
                    this.Close();
                }
                else
                {
                    ShowInfoMessage();
                }
            }
            else
            {
                ShowInfoMessage();
            }
        }
        #endregion
        #endregion

        #region Private methods
        /// <summary>
        ///     Helper method to populate the parameters data grid.
        /// </summary>
        private void PopulateParametersGrid()
        {

            // Builds one entry for each pair of rule and category. A rule in "A" and "B" gives two
            // rows, while a rule whose category array is empty gives none. fullRules must not be
            // null here. The rule count is only the starting capacity of the collection.
            int rulesCount = fullRules.Count;
            AddRuleDataSourceCollection parametersUltraGridDataSource = new AddRuleDataSourceCollection(rulesCount);
            for (int i = 0; i < rulesCount; i++)
            {
                IRule rule = fullRules[i];
                string[] categoris = rule.GetRuleCategories();
                foreach (string tmpCategory in categoris)
                {
                    parametersUltraGridDataSource.Add(new AddRuleDataSource(rule, tmpCategory));
                }
            }
            if (parametersUltraGrid != null)
            {
                // Assigning the data source rebinds the grid and raises InitializeLayout, which
                // applies the stored or default column setup.
                parametersUltraGrid.DataSource = parametersUltraGridDataSource;
            }
        }

        /// <summary>
        ///     Shows a message asking the user to select a rule.
        /// </summary>
        private void ShowInfoMessage()
        {
            // The result is not used; the message only tells the user to pick a rule.
            DialogResult r = MessageBox.Show(this, searchRuleLabel, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        ///     Helper method to clear the grid selection and select the first visible rule.
        /// </summary>
        private void SelectFirstRow()
        {
            // Clears the active row and every selected row, cell and column, then activates and
            // selects the first rule row found by GetFirstDataRow; with no rows, nothing ends up
            // active.
            parametersUltraGrid.ActiveRow = null;
            if (parametersUltraGrid.Rows != null)
            {
                if (parametersUltraGrid.Rows.Count > 0)
                {
                    UltraGridRow firstRow = parametersUltraGrid.Rows[0];
                    parametersUltraGrid.Selected.Rows.Clear();
                    parametersUltraGrid.Selected.Cells.Clear();
                    parametersUltraGrid.Selected.Columns.Clear();
                    firstRow.Selected = false;

                    UltraGridRow row = GetFirstDataRow();
                    if (row != null)
                    {
                        if (parametersUltraGrid.ActiveRow != row)
                        {
                            parametersUltraGrid.ActiveRow = row;
                        }
                        parametersUltraGrid.ActiveRow.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        ///     Helper method to find the first rule row, honouring any active filter.
        /// </summary>
        /// <returns>The first non group-by row, or <b>null</b> if there is none.</returns>
        private UltraGridRow GetFirstDataRow()
        {
            // The grid counts as filtered when any column filter has at least one condition.
            // Unfiltered, the search starts at Rows[0]; filtered, it starts at the first non-group
            // row that passes the filters. It then steps down through first children while the row
            // is a group row. For example, grouped by Category, Rows[0] is the first category's
            // group row and its first child is that category's first rule. The result is null when
            // there are no rows.
            bool filtered = false;
            ColumnFiltersCollection filters = parametersUltraGrid.DisplayLayout.Bands[0].ColumnFilters;
            for (int i = 0, count = filters.Count; i < count; i++)
            {
                if (filters[i].FilterConditions.Count > 0)
                {
                    filtered = true;
                    break;
                }
            }

            UltraGridRow row = null;
            if (parametersUltraGrid.Rows.Count > 0)
            {
                if (!filtered)
                {
                    row = parametersUltraGrid.Rows[0];
                }
                else
                {
                    UltraGridRow[] rows = parametersUltraGrid.Rows.GetFilteredInNonGroupByRows();
                    if (rows != null && rows.Length > 0)
                    {
                        row = rows[0];
                    }
                }
            }

            while (row != null && row.IsGroupByRow)
            {
                // Each step goes one grouping level deeper; a group with no child rows ends the
                // loop with null.
                row = row.GetChild(ChildRow.First);
            }
            return row;
        }

        /// <summary>
        ///     Helper method to check if a rule is already being used by another rule set.
        /// </summary>
        /// <param name="rule">The rule to check that already exists in another rule set.</param>
        /// <returns>A value indicating whether or not the specified rule already exists.</returns>
        private bool RuleExists(IRule rule, RulesCollection associatedRules)
        {
            // Scans linearly and returns true on the first ID match, using a culture-sensitive
            // comparison that is case-sensitive. The parameter hides the field of the same name,
            // and it must not be null.
            int count = associatedRules.Count;
            for (int i = 0; i < count; i++)
            {
                IRule tmpRule = associatedRules[i];
                if (String.Compare(tmpRule.ID, rule.ID) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region layout saving
        /// <summary>
        /// Saves the grid layout for the user
        /// </summary>
        internal void SaveGridLayout()
        {
            // Saves the grid's layout, including column and row scroll regions, into memory, turns
            // it into Base64 text and stores it under "AddRuleGridLayout". Unlike loading, any
            // failure here is not caught, so the property service must be registered as a
            // PropertyService.
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            parametersUltraGrid.DisplayLayout.Save(stream, PropertyCategories.ColScrollRegions | PropertyCategories.RowScrollRegions);
            string layout = StreamToString(stream);
            PropertyService propertyService = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
            propertyService.SetProperty("AddRuleGridLayout", layout);
        }

        /// <summary>
        /// Loads the grid layout for the user
        /// </summary>
        /// <returns></returns>
        private bool LoadColumnLayout()
        {
            // Returns false for missing or blank stored text. Otherwise it decodes the text, loads
            // it into the grid and clears firstLoad so Load skips the Name sort. Any exception,
            // such as a missing service, bad Base64 or an unreadable layout, is swallowed and
            // yields false, which leaves the default setup in force.
            try
            {
                PropertyService propertyService = (PropertyService)ServiceManager.Services.GetService(typeof(PropertyService));
                string layout = propertyService.GetProperty("AddRuleGridLayout", String.Empty);

                if ((layout != null) && (layout.Trim().Length > 0))
                {
                    System.IO.MemoryStream stream = (System.IO.MemoryStream)StringToStream(layout);
                    parametersUltraGrid.DisplayLayout.Load(stream, PropertyCategories.ColScrollRegions | PropertyCategories.RowScrollRegions);
                    firstLoad = false;
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        private static string StreamToString(Stream s)
        {
            // Only a MemoryStream is accepted; any other stream type makes this cast throw.
            MemoryStream ms = (MemoryStream)s;
            // Save leaves the position at the end of the data, so without rewinding, Read would
            // copy nothing and the zero-filled array would be encoded.
            ms.Position = 0;
            byte[] bytes = new byte[ms.Length];
            int numBytesToRead = (int)ms.Length;

            int numBytesRead = ms.Read(bytes, 0, numBytesToRead);

            // The whole buffer is encoded, using the stream's length as the count.
            return Convert.ToBase64String(bytes, 0, numBytesToRead);
        }

        private static Stream StringToStream(string str)
        {
            byte[] bytes = new byte[str.Length];
            // Text that is not valid Base64 throws here; LoadColumnLayout catches that and treats
            // it as having no stored layout.
            bytes = Convert.FromBase64String(str);

            // The new stream starts at position 0, ready for the grid to read the layout.
            return new MemoryStream(bytes);
        }

        #endregion layout saving
    }
}
