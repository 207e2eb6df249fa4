#pragma warning disable CS1591

namespace DocumentationMaintenance
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Infragistics.Win.UltraWinGrid;
    
    
    internal partial class DocumentationMaintenancePanel2 : System.Windows.Forms.UserControl
    {
        private void InitializeGridLayout(object sender, InitializeLayoutEventArgs e) {
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].Header.Caption = @"Project";
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].Width = 100;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].MinWidth = 20;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].Header.Fixed = false;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].Header.Caption = @"File";
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].Width = 100;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].MinWidth = 20;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].Header.Fixed = false;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].Header.Caption = @" ";
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].Width = 32;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].MinWidth = 20;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].Header.Fixed = false;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].Header.Fixed = true;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.Edit;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].Hidden = true;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].Header.Caption = @"Ln #";
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].Width = 65;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].MinWidth = 20;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].Header.Fixed = false;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].Header.Caption = @"Type";
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].Width = 90;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].MinWidth = 20;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].Header.Fixed = false;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].Header.Caption = @"Name";
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].Width = 200;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].MinWidth = 20;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].Header.Fixed = false;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].Header.Caption = @"Criteria";
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].Width = 180;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].MinWidth = 20;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].Header.Fixed = false;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].Header.Caption = @"Summary";
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].Width = 580;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].MinWidth = 200;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].Header.Fixed = false;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].Hidden = true;
            if (!this.secondaryGrid.DisplayLayout.Bands[0].Columns.Exists("AddButton")) {
                int dpi = TalreLio.Core.Win32.GuiHelper.GetDPI();
                int buttonWidth = ((int)(Math.Round((float)(50 * dpi / 96))));
                UltraGridColumn addButtonColumn = this.secondaryGrid.DisplayLayout.Bands[0].Columns.Add("AddButton", string.Empty);
                addButtonColumn.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
                addButtonColumn.Header.FixedHeaderIndicator = Infragistics.Win.UltraWinGrid.FixedHeaderIndicator.Button;
                addButtonColumn.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Disabled;
                addButtonColumn.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Button;
                addButtonColumn.ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.Always;
                addButtonColumn.Width = buttonWidth;
                addButtonColumn.MinWidth = buttonWidth;
                addButtonColumn.MaxWidth = buttonWidth;
                addButtonColumn.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                addButtonColumn.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
                addButtonColumn.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
                addButtonColumn.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
                addButtonColumn.AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.None;
                addButtonColumn.Header.Fixed = true;
                addButtonColumn.ExcludeFromColumnChooser = Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
                addButtonColumn.Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            }
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Project"].Header.VisiblePosition = 1;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"File"].Header.VisiblePosition = 2;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Checked"].Header.VisiblePosition = 3;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Line"].Header.VisiblePosition = 4;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Type"].Header.VisiblePosition = 5;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Name"].Header.VisiblePosition = 6;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Criteria"].Header.VisiblePosition = 7;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Comment"].Header.VisiblePosition = 8;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"AddButton"].Header.VisiblePosition = 9;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Column"].Hidden = true;
            this.secondaryGrid.DisplayLayout.Bands[0].Columns[@"Span"].Hidden = true;
            this.secondaryGrid.DisplayLayout.Bands[0].ColHeadersVisible = true;
            this.secondaryGrid.DisplayLayout.Bands[0].Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
            this.secondaryGrid.DisplayLayout.Bands[0].Override.MinRowHeight = 12;
            this.secondaryGrid.DisplayLayout.Bands[0].ColHeaderLines = 1;
            this.secondaryGrid.DisplayLayout.Bands[0].RowLayoutStyle = Infragistics.Win.UltraWinGrid.RowLayoutStyle.ColumnLayout;
            this.secondaryGrid.DisplayLayout.Bands[0].Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.Both;
            int cellHeight = Convert.ToInt32(Math.Round((float)this.secondaryGrid.DisplayLayout.Bands[0].Header.Height * 0.8));
            foreach (UltraGridColumn column in this.secondaryGrid.DisplayLayout.Bands[0].Columns)
            {
                column.RowLayoutColumnInfo.MinimumCellSize = new System.Drawing.Size(column.Width, 1);
                column.RowLayoutColumnInfo.PreferredCellSize = new System.Drawing.Size(column.Width, cellHeight);
                column.RowLayoutColumnInfo.PreferredLabelSize = new System.Drawing.Size(column.Width, cellHeight);
            }
            this.secondaryGrid.DisplayLayout.Bands[0].Override.DefaultRowHeight = this.secondaryGrid.DisplayLayout.Bands[0].Header.Height;
            this.secondaryGrid.DisplayLayout.Bands[0].Override.HeaderStyle = Infragistics.Win.HeaderStyle.Standard;
            this.secondaryGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.secondaryGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this.secondaryGrid.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.secondaryGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.secondaryGrid.DisplayLayout.Bands[0].Override.HeaderAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.None;
            this.secondaryGrid.DisplayLayout.Bands[0].Override.GroupByRowAppearance.BackColor = this.secondaryGrid.DisplayLayout.Bands[0].Override.HeaderAppearance.BackColor;
            this.secondaryGrid.DisplayLayout.Bands[0].Override.GroupByRowAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.None;
            this.secondaryGrid.DisplayLayout.GroupByBox.Hidden = true;
            this.secondaryGrid.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.True;
            this.secondaryGrid.DisplayLayout.Override.SelectTypeGroupByRow = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.secondaryGrid.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.secondaryGrid.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.secondaryGrid.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            this.secondaryGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            this.secondaryGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.secondaryGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.secondaryGrid.DisplayLayout.Override.HeaderAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
            this.secondaryGrid.DisplayLayout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Synchronized;
            this.secondaryGrid.DisplayLayout.RowConnectorStyle = Infragistics.Win.UltraWinGrid.RowConnectorStyle.Dotted;
            this.secondaryGrid.DisplayLayout.Override.RowFilterMode = Infragistics.Win.UltraWinGrid.RowFilterMode.AllRowsInBand;
            this.secondaryGrid.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            this.secondaryGrid.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
            foreach (UltraGridColumn column in this.secondaryGrid.DisplayLayout.Bands[0].Columns)
            {
                column.Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            }
        }
    }
}
