namespace Analysis
{
  using TalreLio.CodeItRight.Gui;

	internal sealed class ReportGrid : Infragistics.Win.UltraWinGrid.UltraGrid
	{
    private System.Windows.Forms.ImageList imageList;

    public ReportGrid()
    {
    }

    public System.Windows.Forms.ImageList GetImageList()
    {
      return this.imageList;
    }

    public void SetImageList(System.Windows.Forms.ImageList value)
    {
      this.imageList = value;
    }

    internal void InitializeGridLayout()
		{
			Infragistics.Win.Appearance layoutAppearance = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance cardAreaAppearance = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance cellAppearance = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance headerAppearance = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance rowSelectorAppearance = new Infragistics.Win.Appearance();

      	#region Grid Settings
			this.Cursor = System.Windows.Forms.Cursors.Default;

			layoutAppearance.BackColor = System.Drawing.SystemColors.Window;
			layoutAppearance.BorderColor = System.Drawing.SystemColors.InactiveCaption;
			this.DisplayLayout.Appearance = layoutAppearance;
			this.DisplayLayout.InterBandSpacing = 10;

			this.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
			this.DisplayLayout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
			this.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
			this.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.True;
			this.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
			this.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
			this.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
			this.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;

			cardAreaAppearance.BackColor = System.Drawing.Color.White;
			this.DisplayLayout.Override.CardAreaAppearance = cardAreaAppearance;

			cellAppearance.BackColor = System.Drawing.SystemColors.Window;
			cellAppearance.BorderColor = System.Drawing.SystemColors.InactiveCaption;
			this.DisplayLayout.Override.CellAppearance = cellAppearance;

			headerAppearance.BackColor = System.Drawing.SystemColors.InactiveCaption;
			this.DisplayLayout.Override.GroupByRowAppearance = headerAppearance;
			this.DisplayLayout.Override.HeaderAppearance = headerAppearance;
			this.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
      this.DisplayLayout.Override.RowFilterMode = Infragistics.Win.UltraWinGrid.RowFilterMode.AllRowsInBand;

			rowSelectorAppearance.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.DisplayLayout.Override.RowSelectorAppearance = rowSelectorAppearance;
			this.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;

			this.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.DisplayLayout.Override.SelectTypeGroupByRow = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;

			this.DisplayLayout.RowConnectorColor = System.Drawing.SystemColors.ControlText;
			this.DisplayLayout.RowConnectorStyle = Infragistics.Win.UltraWinGrid.RowConnectorStyle.Dotted;
			this.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			this.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControlOnLastCell;
			this.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
			this.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;

			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.Name = "ultraGrid1";
			this.Size = new System.Drawing.Size(496, 432);
			this.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
			this.TabIndex = 0;
			this.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.OnInitializeRow);
			this.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.OnInitializeLayout);
			this.BeforeRowFilterDropDown += new Infragistics.Win.UltraWinGrid.BeforeRowFilterDropDownEventHandler(this.OnBeforeRowFilterDropDown);
			this.AfterRowInsert += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.OnAfterRowInsert);
			this.DoubleClick += new System.EventHandler(this.OnGridDoubleClick);
			this.TabIndex = 0;
    	#endregion Grid Settings
		}

    protected override void OnBeforeEnterEditMode(System.ComponentModel.CancelEventArgs e)
    {
      if (this.ActiveCell.Column.DataType != typeof(bool))
      {
        e.Cancel = true;
        if (this.ActiveRow != null)
        {
          this.ActiveRow.Selected = true;
        }
      }
    }

    public void BindData(object dataSource)
    {
      this.DataSource = dataSource;
    }

    public void SelectActiveRow()
    {
      if (this.ActiveRow != null)
      {
        this.OnAfterRowInsert(this, new Infragistics.Win.UltraWinGrid.RowEventArgs(this.ActiveRow));
      }
    }

    public void RestoreGroupState()
    {
      if (this.Rows.Count > 0)
      {
        if (this.Rows[0] is Infragistics.Win.UltraWinGrid.UltraGridGroupByRow)
        {
          Infragistics.Win.UltraWinGrid.UltraGridGroupByRow groupByRow = (Infragistics.Win.UltraWinGrid.UltraGridGroupByRow)this.Rows[0];
          if (groupByRow.Rows.Count > 0)
          {
            this.Selected.Rows.Clear();
            this.ActiveRow = groupByRow.Rows[0];
            groupByRow.Rows[0].Selected = true;
          }
        }
        else
        {
          try
          {
            this.Selected.Rows.Clear();
          }
          catch (System.Exception)
          {
          }
          this.ActiveRow = this.Rows[0];
          this.Rows[0].Selected = true;
        }
      }
      this.SelectActiveRow();
    }

    private void OnGridDoubleClick(object sender, System.EventArgs e)
    {
      System.Drawing.Point point = System.Windows.Forms.Cursor.Position;
      point = this.PointToClient(point);
      Infragistics.Win.UIElement element = this.DisplayLayout.UIElement.ElementFromPoint(point);
      if (element != null)
      {
        Infragistics.Win.UltraWinGrid.UltraGridRow row = element.GetContext(typeof(Infragistics.Win.UltraWinGrid.UltraGridRow)) as Infragistics.Win.UltraWinGrid.UltraGridRow;
        if (row != null)
        {
          ReportItem item = row.ListObject as ReportItem;
          if (item != null)
          {
            if (item.Rule != null)
            {
              GoToRuleCommand.ExecuteRule(item.Rule);
            }
          }
        }
      }
    }

    private void OnAfterRowInsert(object sender, Infragistics.Win.UltraWinGrid.RowEventArgs e)
    {
    }

    private void OnInitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
    {
      Infragistics.Win.UltraWinGrid.UltraGridLayout layout = e.Layout;
      Infragistics.Win.UltraWinGrid.UltraGridOverride layoutOverride = layout.Override;
      layout.GroupByBox.Hidden = true;
      layout.MaxColScrollRegions = 1;
      layout.MaxRowScrollRegions = 1;
      Infragistics.Win.UltraWinGrid.UltraGridBand band = layout.Bands[0];
      layout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
      layout.Scrollbars = Infragistics.Win.UltraWinGrid.Scrollbars.Both;
      layoutOverride.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
      layoutOverride.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.Edit;
      layout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      layoutOverride.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
      layoutOverride.RowSelectorAppearance.BackColor = System.Drawing.SystemColors.Window;
      layoutOverride.RowSelectorAppearance.BorderAlpha = Infragistics.Win.Alpha.Transparent;
      layoutOverride.DefaultRowHeight = 20;
      this.SyncWithCurrencyManager = true;

      Infragistics.Win.Appearance layoutAppearance = new Infragistics.Win.Appearance();
      layoutAppearance.BackColor = System.Drawing.SystemColors.Window;
      layoutAppearance.BorderColor = System.Drawing.SystemColors.ButtonShadow;
      layout.Appearance = layoutAppearance;

      Infragistics.Win.Appearance groupByRowAppearance = new Infragistics.Win.Appearance();
      groupByRowAppearance.BackColor = System.Drawing.SystemColors.Window;
      layoutOverride.GroupByRowAppearance = groupByRowAppearance;

      Infragistics.Win.Appearance rowAppearance = new Infragistics.Win.Appearance();
      rowAppearance.BorderColor = System.Drawing.SystemColors.InactiveCaption;
      layoutOverride.RowAppearance = rowAppearance;

      layoutOverride.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
      layoutOverride.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Free;
      layoutOverride.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
      layoutOverride.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
      layoutOverride.SelectTypeGroupByRow = Infragistics.Win.UltraWinGrid.SelectType.None;
      layoutOverride.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
      layoutOverride.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
      layoutOverride.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;

      band.Columns["Rule"].Hidden = true;
      band.Columns["Rule"].ExcludeFromColumnChooser = Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;

      Infragistics.Win.UltraWinGrid.UltraGridColumn column = band.Columns["Passed"];
      column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
      column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
      column.Header.Caption = string.Empty;
      column.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      column.TabStop = false;
      column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
      column.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
      column.CellAppearance.ImageHAlign = Infragistics.Win.HAlign.Center;
      column.Header.Fixed = true;
      column.CellAppearance.ImageHAlign = Infragistics.Win.HAlign.Center;
      column.CellAppearance.ImageVAlign = Infragistics.Win.VAlign.Middle;
      column.Width = 24;
      column.Header.VisiblePosition = 0;
      column.MinWidth = 24;
      column.MaxWidth = 24;

      column = band.Columns["Action"];
      column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
      column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
      column.Header.Caption = " Action";
      column.Width = 380;
      column.Header.VisiblePosition = 1;

      column = band.Columns["Status"];
      column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
      column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
      column.Header.Caption = " Status";
      column.Width = 60;
      column.MinWidth = 60;
      column.Header.VisiblePosition = 2;

      column = band.Columns["Message"];
      column.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
      column.Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Left;
      column.Header.Caption = " Message";
      column.Header.VisiblePosition = 3;

      layout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
      band.ColHeadersVisible = true;
      band.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
      band.Override.HeaderAppearance = band.Header.Appearance;
      band.Override.MinRowHeight = 12;

      Infragistics.Win.UltraWinGrid.ColumnsCollection columns = band.Columns;
      for (int count = columns.Count, index = 0; index < count; index++)
      {
        columns[index].Header.Appearance.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
      }
    }

    private void OnInitializeRow(object sender, Infragistics.Win.UltraWinGrid.InitializeRowEventArgs e)
    {
      if (e.Row.ListObject != null)
      {
        Infragistics.Win.UltraWinGrid.UltraGridRow row = e.Row;
        ReportItem item = (ReportItem)row.ListObject;
        string status = item.Status;
        if (status != null)
        {
          if (status == "Success")
          {
            e.Row.Cells["Passed"].Appearance.Image = this.imageList.Images[0];
            row.Appearance.ForeColor = System.Drawing.SystemColors.ControlText;
            return;
          }
          if (status == "Error")
          {
            e.Row.Cells["Passed"].Appearance.Image = this.imageList.Images[1];
            row.Appearance.ForeColor = System.Drawing.Color.FromName("DarkRed");
          }
        }
      }
    }

    private void OnBeforeRowFilterDropDown(object sender, Infragistics.Win.UltraWinGrid.BeforeRowFilterDropDownEventArgs e)
    {
      string key;
      if ((key = e.Column.Key) != null)
      {
        if (key != "Status")
        {
          return;
        }
        e.ValueList.ValueListItems.RemoveAt(1);
        e.ValueList.ValueListItems.RemoveAt(1);
        e.ValueList.ValueListItems.RemoveAt(1);
      }
    }
	}
}
