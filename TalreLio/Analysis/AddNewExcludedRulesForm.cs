/*
 * Shows a modal dialog that lists the profile's default rules that are not yet excluded, so the
 * user can pick more rules to exclude. The constructor builds the controls and collects the
 * candidate rules into c_rules. On load each rule becomes one grid row per category, grouped by
 * category and sorted by name, and the first data row is selected. Typing in the filter box
 * narrows the Name column. After the dialog closes with OK, the caller reads the chosen rules
 * through GetSelectedRules.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;

using TalreLio.CodeItRight.Gui;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.Core.Services;

#endregion

namespace Analysis
  {
  internal sealed class AddNewExcludedRulesForm : Form
    {
    /// <summary>
    /// Text for the label above the filter box; Extended row selection in the grid layout is what
    /// makes the Shift and Ctrl hint true.
    /// </summary>
    private const string c_infoText = "Start typing to search or select rule(s) to exclude:\n(use Shift and Ctrl to select multiple items)";
    
    private UltraButton c_cancelBtn;
    private UltraButton c_okBtn;
    private UltraGrid c_parametersUltraGrid;
    private FlatTextBox c_rulesFilterBox;
    private Label c_searchLabel;
    private ImageList c_treeViewImageList16x16;
    private ImageList c_treeViewImageList22x22;
    /// <summary>
    /// Candidate rules, filled in the constructor and read when the form loads; it stays empty if
    /// the profile has no default rules.
    /// </summary>
    private RulesCollection c_rules;
    /// <summary>
    /// Owns the image list created in InitializeComponent, so Dispose releases it through this
    /// container.
    /// </summary>
    private System.ComponentModel.Container c_components = null;

    public AddNewExcludedRulesForm()
      {
      // The icon is set before InitializeComponent creates the controls.
      this.Icon = IconResources.App;
      this.InitializeComponent();

      // Both image list fields now refer to the same 16x16 list.
      c_treeViewImageList22x22 = c_treeViewImageList16x16;

      // Runs before Load fires, so c_rules is ready when OnFormLoad binds the grid.
      this.InitRulesComboBox();
      }

    #region Public Methods

    /// <summary>
    /// Can be called after the dialog closes with OK; the result is a new collection and is empty
    /// when nothing is selected.
    /// </summary>
    public RulesCollection GetSelectedRules()
      {
      RulesCollection result = new RulesCollection();

      if (c_parametersUltraGrid != null)
        {
        Selected grdSelRows = c_parametersUltraGrid.Selected;
        if (grdSelRows != null)
          {
          if (grdSelRows.Rows != null)
            {
            SelectedRowsCollection rows = grdSelRows.Rows;
            int size = rows.Count;
            for (int i = 0; i < size; i++)
              {
              UltraGridRow r = rows[i];
              // Group-by rows have no AddRuleDataSource behind them, so the cast gives null and
              // they are skipped.
              AddRuleDataSource rule = r.ListObject as AddRuleDataSource;
              if (rule != null)
                {
                // Add is called once per selected data row, so a rule selected under two
                // categories is passed to Add twice.
                result.Add(rule.Rule);
                }
              }
            }
          }
        }

      return result;
      }

    #endregion

    #region Private Methods

    /// <summary>
    /// Keeps each default rule instance that the violation grid service does not already list as
    /// excluded. For example, 10 defaults with 3 already excluded leave 7 candidates.
    /// </summary>
    private void InitRulesComboBox()
      {
      ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
      IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
      // A null collection from the profile service leaves c_rules empty, and the grid then shows
      // no rows.
      RulesCollection defaults = profileService.DefaultRuleInstances;

      c_rules = new RulesCollection();
      if (defaults != null)
        {
        int size = defaults.Count;
        for (int i = 0; i < size; i++)
          {
          TalreLio.CodeItRight.Sdk.Core.Rules.IRule rule = defaults[i];
          //only select rules that are not in the list we are using
          if (!gridService.IsInExcludedRuleList(rule))
            {
            c_rules.Add(rule);
            }
          }
        }
      }

		#endregion

		#region Setup

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
      {
      if (disposing)
        {
        if (c_components != null)
          {
          this.c_components.Dispose();
          }
        }
      base.Dispose(disposing);
      }

    #region Windows Form Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
      {
      this.c_components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddNewExcludedRulesForm));
      this.c_okBtn = new UltraButton();
      this.c_cancelBtn = new UltraButton();
      this.c_rulesFilterBox = new FlatTextBox();
      this.c_parametersUltraGrid = new UltraGrid();
      this.c_searchLabel = new Label();
      this.c_treeViewImageList16x16 = new ImageList(this.c_components);
      this.c_parametersUltraGrid.BeginInit();
      this.SuspendLayout();
      // 
      // c_treeViewImageList16x16
      // 
      this.c_treeViewImageList16x16.ImageSize = new Size(16, 16);
      this.c_treeViewImageList16x16.ImageStream = ((ImageListStreamer)(resources.GetObject("TreeViewImageList.ImageStream")));
      this.c_treeViewImageList16x16.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // c_okBtn
      // 
      this.c_okBtn.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
      this.c_okBtn.Location = new Point(237, 484);
      this.c_okBtn.Name = "OKButton";
      this.c_okBtn.Size = new Size(74, 25);
      this.c_okBtn.TabIndex = 3;
      this.c_okBtn.Text = "Exclude";
      this.c_okBtn.Click += new System.EventHandler(this.OnOKBtnClick);
      // 
      // c_cancelBtn
      // 
      this.c_cancelBtn.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
      this.c_cancelBtn.DialogResult = DialogResult.Cancel;
      this.c_cancelBtn.Location = new Point(321, 484);
      this.c_cancelBtn.Name = "CancelBtn";
      this.c_cancelBtn.Size = new Size(74, 25);
      this.c_cancelBtn.TabIndex = 4;
      this.c_cancelBtn.Text = "Cancel";
      this.c_cancelBtn.Click += new System.EventHandler(this.OnCancelButtonClick);
      // 
      // c_rulesFilterBox
      // 
      new System.Windows.Forms.ToolTip().SetToolTip(this.c_rulesFilterBox.TextBox, null);
      this.c_rulesFilterBox.Location = new Point(10, 56);
      this.c_rulesFilterBox.Name = "FilterTextBox";
      this.c_rulesFilterBox.Size = new Size(614, 22);
      this.c_rulesFilterBox.TabIndex = 2;
      this.c_rulesFilterBox.TextBox.Text = "";
      this.c_rulesFilterBox.TextBox.Enter += new System.EventHandler(this.OnFilterFieldEnter);
      this.c_rulesFilterBox.TextBox.TextChanged += new System.EventHandler(this.OnFilterFieldTextChange);
      // 
      // c_searchLabel
      // 
      this.c_searchLabel.AutoSize = true;
      this.c_searchLabel.Location = new Point(10, 12);
      this.c_searchLabel.Name = "InfoLabel";
      this.c_searchLabel.Size = new Size(318, 42);
      this.c_searchLabel.TabIndex = 1;
      this.c_searchLabel.Text = c_infoText;
      // 
      // c_parametersUltraGrid
      // 
      this.c_parametersUltraGrid.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
      this.c_parametersUltraGrid.BorderStyle = UIElementBorderStyle.FixedSingle;
      this.c_parametersUltraGrid.Font = new Font("Tahoma", 8.25F);
      this.c_parametersUltraGrid.Location = new Point(10, 82);
      this.c_parametersUltraGrid.Name = "parametersUltraGrid";
      this.c_parametersUltraGrid.Size = new Size(614, 386);
      this.c_parametersUltraGrid.TabIndex = 2;
      this.c_parametersUltraGrid.InitializeLayout += new InitializeLayoutEventHandler(this.InitializeLayoutHandler);
      this.c_parametersUltraGrid.InitializeGroupByRow += new InitializeGroupByRowEventHandler(this.InitializeGroupByRowHandler);
      // 
      // AddNewExcludedRulesForm
      // 
      this.AcceptButton = this.c_okBtn;
      this.CancelButton = this.c_cancelBtn;
      this.ClientSize = new Size(633, 518);
      this.Controls.Add(this.c_rulesFilterBox);
      this.Controls.Add(this.c_searchLabel);
      this.Controls.Add(this.c_parametersUltraGrid);
      this.Controls.Add(this.c_okBtn);
      this.Controls.Add(this.c_cancelBtn);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Name = "AddNewExcludedRulesForm";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Exclude Rule(s)";
      this.Load += new System.EventHandler(this.OnFormLoad);
      this.Closed += new System.EventHandler(this.OnClosed);
      this.Closing += new CancelEventHandler(this.OnClosing);
      this.Font = new Font("Tahoma", 8.25F);
      this.RightToLeft = RightToLeft.No;
      this.RightToLeftLayout = false;
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      ((System.ComponentModel.ISupportInitialize)(this.c_parametersUltraGrid)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    #endregion

    #region Private Methods

    /// <summary>
    /// Selects any existing filter text on entry, so the first keystroke replaces the old search
    /// instead of appending to it.
    /// </summary>
    private void OnFilterFieldEnter(object sender, System.EventArgs e)
      {
      if ((this.c_rulesFilterBox.TextBox.Text.Length > 0))
        {
        this.c_rulesFilterBox.TextBox.SelectAll();
        }
      }

    /// <summary>
    /// Rebuilds the single Name filter on each keystroke. Old conditions are cleared first;
    /// otherwise every past search string would stay as an Or condition.
    /// </summary>
    private void OnFilterFieldTextChange(object sender, EventArgs e)
      {
      UltraGridBand b = this.c_parametersUltraGrid.DisplayLayout.Bands[0];

      b.ColumnFilters["Name"].FilterConditions.Clear();
      string filterText = this.c_rulesFilterBox.TextBox.Text;
      if (b.ColumnFilters != null)
        {
        if (b.ColumnFilters.Count > 0 && filterText != null)
          {
          if (filterText.Length > 0)
            {
            // A case like "Dispose" keeps only rows whose Name contains that text. An empty box
            // adds no condition, so all rows show again.
            b.ColumnFilters["Name"].FilterConditions.Add(FilterComparisionOperator.Contains, filterText);
            }
          }
        }
      }

    private void OnCancelButtonClick(object sender, EventArgs e)
      {
      // The designer gives this button DialogResult.Cancel, so the caller sees Cancel and the form
      // is disposed.
      this.Dispose();
      }

    private void OnClosed(object sender, System.EventArgs e)
      {
      }

    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
      {
      }

    /// <summary>
    /// Runs when OnFormLoad sets the DataSource; the column keys used here come from the bound
    /// AddRuleDataSource items.
    /// </summary>
    private void InitializeLayoutHandler(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
      {
      UltraGridLayout layout = e.Layout;
      UltraGridBand b = layout.Bands[0];

      layout.TabNavigation = TabNavigation.NextControl;
      layout.Scrollbars = Scrollbars.Automatic;
      layout.MaxColScrollRegions = 1;
      layout.MaxRowScrollRegions = 1;

      UltraGridColumn c = null;
      // The Rule column holds the rule object that GetSelectedRules reads back, so it is hidden
      // from view but kept in the data.
      b.Columns["Rule"].Hidden = true;
      c = b.Columns["Name"];
      c.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
      c.Format = "g";
      c.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
      c.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
      c.Header.Caption = "Name";
      c.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
      c.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
      c.Header.Fixed = true;

      c.MaxWidth = 180;
      c.MinWidth = 100;


      c = b.Columns["Category"];
      c.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
      c.Format = "g";
      c.Header.Caption = "Category";
      c.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
      c.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
      c.CellAppearance.FontData.Bold = DefaultableBoolean.True;
      c.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
      c.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
      c.MaxWidth = 100;
      c.MinWidth = 80;


      c = b.Columns["Date"];
      c.AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
      c.Format = "MM/dd/yyyy";
      c.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
      c.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
      c.Header.Caption = "Date";
      c.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
      c.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
      c.Header.Fixed = true;
      c.MaxWidth = 80;
      c.MinWidth = 60;


      // Sets the display order to Name, Date, Category, whatever the order of the data source
      // properties.
      b.Columns["Name"].Header.VisiblePosition = 1;
      b.Columns["Date"].Header.VisiblePosition = 2;
      b.Columns["Category"].Header.VisiblePosition = 3;

      b.GroupHeadersVisible = true;



      layout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
      layout.ViewStyle = ViewStyle.SingleBand;
      // Uses Outlook-style grouping with the group-by box hidden, so the user cannot change the
      // Category grouping set in OnFormLoad.
      layout.ViewStyleBand = ViewStyleBand.OutlookGroupBy;
      layout.GroupByBox.Appearance.BorderColor = App.ColorManager.GridBGColor;
      layout.GroupByBox.Appearance.FontData.Bold = DefaultableBoolean.True;
      layout.GroupByBox.BorderStyle = UIElementBorderStyle.None;
      layout.GroupByBox.ButtonBorderStyle = UIElementBorderStyle.RaisedSoft;
      layout.GroupByBox.ShowBandLabels = ShowBandLabels.All;
      layout.GroupByBox.Hidden = true;
      layout.Override.HeaderAppearance.FontData.Bold = DefaultableBoolean.True;
      layout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
      b.Override.CellAppearance.BorderColor = App.ColorManager.GridBGColor;
      b.Override.HeaderAppearance.BorderColor = SystemColors.ControlDark;
      layout.ScrollStyle = ScrollStyle.Immediate;
      // Extended selection lets Shift and Ctrl pick several rules, and column selection is turned
      // off.
      b.Override.SelectTypeRow = SelectType.Extended;
      b.Override.SelectTypeCol = SelectType.None;
      layout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
      layout.Override.BorderStyleRow = UIElementBorderStyle.Dotted;
      // The grid is read-only, and a click on any cell selects the whole row.
      layout.Override.AllowUpdate = DefaultableBoolean.False;
      layout.Override.CellClickAction = CellClickAction.RowSelect;
      layout.Override.AllowColMoving = AllowColMoving.WithinGroup;
      layout.Override.AllowColSizing = AllowColSizing.Synchronized;
      layout.RowConnectorStyle = RowConnectorStyle.Dotted;
      layout.RowConnectorColor = SystemColors.ButtonShadow;
      c_parametersUltraGrid.SyncWithCurrencyManager = true;


      Infragistics.Win.Appearance appear = new Infragistics.Win.Appearance();
      appear.BackColor = Color.White;
      appear.BorderColor = SystemColors.ButtonShadow;
      layout.Appearance = appear;

      layout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;

      foreach (UltraGridColumn col in b.Columns)
        {
          col.Header.Appearance.ImageAlpha = Alpha.UseAlphaLevel;
        }

      b.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
      b.Override.RowAppearance = b.Layout.Appearance;
      b.Override.MinRowHeight = 12;
      b.ColHeaderLines = 1;

      //set the filtering for the global filter box
      b.ColumnFilters["Name"].LogicalOperator = FilterLogicalOperator.Or;
      }

    /// <summary>
    /// A Category group row shows only the category value as its caption, and each group row starts
    /// expanded so its rules stay visible.
    /// </summary>
    private void InitializeGroupByRowHandler(object sender, Infragistics.Win.UltraWinGrid.InitializeGroupByRowEventArgs e)
      {
      if (string.Equals(e.Row.Column.ToString(), "Category"))
        {
        e.Row.Description = e.Row.Value.ToString();
        }

      if (e.Row.IsGroupByRow)
        {
        e.Row.Expanded = true;
        }
      }

    /// <summary>
    /// Builds the data source only when c_rules exists, so every grid step below depends on that
    /// check.
    /// </summary>
    private void OnFormLoad(object sender, System.EventArgs e)
      {
      if (c_rules != null)
        {
        int rulesSize = c_rules.Count;
        AddRuleDataSourceCollection rules = new AddRuleDataSourceCollection(rulesSize);
        for (int i = 0; i < rulesSize; i++)
          {
          TalreLio.CodeItRight.Sdk.Core.Rules.IRule rule = c_rules[i];
          // A rule gets one row for each category it reports. For example, a rule with categories
          // A and B appears once under A and once under B, and a rule with no categories gets no
          // row.
          string[] cats = rule.GetRuleCategories();
          
          foreach(string cat in cats)
            {
            rules.Add(new AddRuleDataSource(rule, cat));
            }              
          }
        this.c_parametersUltraGrid.DataSource = rules;
        this.c_parametersUltraGrid.Rows.ExpandAll(true);

        // The third argument groups by Category. The rows are then sorted by Name inside each
        // group, ascending and without grouping.
        this.c_parametersUltraGrid.DisplayLayout.Bands[0].SortedColumns.Add("Category", false, true);
        this.c_parametersUltraGrid.DisplayLayout.Bands[0].SortedColumns.Add("Name", false, false);
        
        this.c_parametersUltraGrid.DisplayLayout.Bands[0].Columns["Name"].PerformAutoResize(Infragistics.Win.UltraWinGrid.PerformAutoSizeType.VisibleRows);
        this.c_parametersUltraGrid.DisplayLayout.Bands[0].Columns["Date"].PerformAutoResize(Infragistics.Win.UltraWinGrid.PerformAutoSizeType.VisibleRows);
        // Runs after grouping, so the first top-level row is a group row; FindSelectedBinding
        // steps past it to reach a rule.
        this.SelectFirstRow();
        }
      }

    /// <summary>
    /// Enter also reaches this handler through AcceptButton. With no row selected, DialogResult is
    /// not set and the dialog stays open.
    /// </summary>
    private void OnOKBtnClick(object sender, System.EventArgs e)
      {
      if (this.c_parametersUltraGrid != null && this.c_parametersUltraGrid.Selected != null && this.c_parametersUltraGrid.Selected.Rows != null && this.c_parametersUltraGrid.Selected.Rows.Count > 0)
        {
        this.DialogResult = DialogResult.OK;
        this.Dispose();
        }
      }

    /// <summary>
    /// Clears the active row and each kind of selection, then activates and selects the first rule
    /// row, if one is found.
    /// </summary>
    private void SelectFirstRow()
      {
      c_parametersUltraGrid.ActiveRow = null;
      if (c_parametersUltraGrid.Rows != null && c_parametersUltraGrid.Rows.Count > 0)
        {
        UltraGridRow firstRow = c_parametersUltraGrid.Rows[0];
        // Each clear has its own try block, so a failure in one still lets the later clears run.
        try
          {
          c_parametersUltraGrid.Selected.Cells.Clear();
          }
        catch (Exception)
          {
          }
        try
          {
          c_parametersUltraGrid.Selected.Columns.Clear();
          }
        catch (Exception)
          {
          }
        try
          {
          c_parametersUltraGrid.Selected.Rows.Clear();
          }
        catch (Exception)
          {
          }
        firstRow.Selected = false;

        UltraGridRow item = this.FindSelectedBinding();
        if (item != null)
          {
          if (c_parametersUltraGrid.ActiveRow != item)
            {
            c_parametersUltraGrid.ActiveRow = item;
            }
          c_parametersUltraGrid.ActiveRow.Selected = true;
          }
        }
      }

    /// <summary>
    /// Finds the first data row to select. With no filter condition it starts from the first
    /// top-level row; otherwise it takes the first filtered-in non-group row, or null if nothing
    /// matches.
    /// </summary>
    private UltraGridRow FindSelectedBinding()
      {
      bool fuckedFilter = false;
      ColumnFiltersCollection filters = c_parametersUltraGrid.DisplayLayout.Bands[0].ColumnFilters;
      int filterSize = filters.Count;

      for (int i = 0; i < filterSize; i++)
        {
        if (filters[i].FilterConditions.Count > 0)
          {
          fuckedFilter = true;
          break;
          }
        }
      UltraGridRow item = null;
      if (c_parametersUltraGrid.Rows.Count > 0)
        {
        if (!fuckedFilter)
          {
          item = c_parametersUltraGrid.Rows[0];
          }
        else
          {
          UltraGridRow[] values = c_parametersUltraGrid.Rows.GetFilteredInNonGroupByRows();
          if (values != null && values.Length > 0)
            {
            item = values[0];

            }
          }
        }
      // Walks down through group rows by their first child. For example, a Category group row
      // leads to its first rule row, and a row that is already a data row is returned as it is.
      while (item != null)
        {
        if (!item.IsGroupByRow)
          {
          break;
          }
        else
          {
          item = item.GetChild(ChildRow.First);
          }
        }
      return item;
      }

    #endregion
    }
  }
