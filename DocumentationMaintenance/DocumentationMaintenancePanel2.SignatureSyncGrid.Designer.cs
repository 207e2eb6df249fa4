using System;

namespace DocumentationMaintenance
{
    internal partial class DocumentationMaintenancePanel2 : System.Windows.Forms.UserControl
    {
        void HandleInitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {

            Infragistics.Win.UltraWinGrid.UltraGridLayout layout = this.tertiaryGrid.DisplayLayout;
            Infragistics.Win.UltraWinGrid.UltraGridBand band = layout.Bands[0];
            // Project
            band.Columns["Project"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            band.Columns["Project"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Project"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            band.Columns["Project"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            band.Columns["Project"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Project"].Header.Caption = "Project";
            band.Columns["Project"].Width = 100;
            band.Columns["Project"].MinWidth = 20;
            band.Columns["Project"].Header.Fixed = false;
            band.Columns["Project"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            band.Columns["Project"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            // File
            band.Columns["File"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            band.Columns["File"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["File"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            band.Columns["File"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            band.Columns["File"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["File"].Header.Caption = "File";
            band.Columns["File"].Width = 100;
            band.Columns["File"].MinWidth = 20;
            band.Columns["File"].Header.Fixed = false;
            band.Columns["File"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            band.Columns["File"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            // Checked
            band.Columns["Checked"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
            band.Columns["Checked"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Checked"].Header.Caption = " ";
            band.Columns["Checked"].Width = 32;
            band.Columns["Checked"].MinWidth = 20;
            band.Columns["Checked"].Header.Fixed = false;
            band.Columns["Checked"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            band.Columns["Checked"].Header.Fixed = true;
            band.Columns["Checked"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
            band.Columns["Checked"].CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.Edit;
            band.Columns["Checked"].Hidden = true;
            // Line
            band.Columns["Line"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            band.Columns["Line"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Line"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            band.Columns["Line"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            band.Columns["Line"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Line"].Header.Caption = "Ln #";
            band.Columns["Line"].Width = 65;
            band.Columns["Line"].MinWidth = 20;
            band.Columns["Line"].Header.Fixed = false;
            band.Columns["Line"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            band.Columns["Line"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            // Type
            band.Columns["Type"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            band.Columns["Type"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Type"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            band.Columns["Type"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            band.Columns["Type"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Type"].Header.Caption = "Type";
            band.Columns["Type"].Width = 90;
            band.Columns["Type"].MinWidth = 20;
            band.Columns["Type"].Header.Fixed = false;
            band.Columns["Type"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            band.Columns["Type"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            // Name
            band.Columns["Name"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            band.Columns["Name"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Name"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            band.Columns["Name"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            band.Columns["Name"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Name"].Header.Caption = "Name";
            band.Columns["Name"].Width = 200;
            band.Columns["Name"].MinWidth = 20;
            band.Columns["Name"].Header.Fixed = false;
            band.Columns["Name"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            band.Columns["Name"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            // Criteria
            band.Columns["Criteria"].Hidden = true;
            // Comment
            band.Columns["Comment"].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
            band.Columns["Comment"].Header.Appearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Comment"].Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            band.Columns["Comment"].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
            band.Columns["Comment"].CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
            band.Columns["Comment"].Header.Caption = "Summary";
            band.Columns["Comment"].Width = 580;
            band.Columns["Comment"].MinWidth = 200;
            band.Columns["Comment"].Header.Fixed = false;
            band.Columns["Comment"].AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.AllRowsInBand;
            band.Columns["Comment"].CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            band.Columns["Comment"].Hidden = true;
            // SyncButton
            if (!layout.Bands[0].Columns.Exists("SyncButton"))
            {
                int dpi = TalreLio.Core.Win32.GuiHelper.GetDPI();
                int width = (int)Math.Ceiling((float)(50 * dpi / 96));
                Infragistics.Win.UltraWinGrid.UltraGridColumn col = band.Columns.Add("SyncButton", string.Empty);
                col.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
                col.Header.FixedHeaderIndicator = Infragistics.Win.UltraWinGrid.FixedHeaderIndicator.Button;
                col.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Disabled;
                col.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Button;
                col.ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.Always;
                col.Width = width;
                col.MinWidth = width;
                col.MaxWidth = width;
                col.CellAppearance.TextHAlign = Infragistics.Win.HAlign.Center;
                col.CellAppearance.TextVAlign = Infragistics.Win.VAlign.Middle;
                col.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
                col.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
                col.AutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.None;
                col.Header.Fixed = true;
                col.ExcludeFromColumnChooser = Infragistics.Win.UltraWinGrid.ExcludeFromColumnChooser.True;
                col.Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            }
            band.Columns["Project"].Header.VisiblePosition = 1;
            band.Columns["File"].Header.VisiblePosition = 2;
            band.Columns["Checked"].Header.VisiblePosition = 3;
            band.Columns["Line"].Header.VisiblePosition = 4;
            band.Columns["Type"].Header.VisiblePosition = 5;
            band.Columns["Name"].Header.VisiblePosition = 6;
            band.Columns["Comment"].Header.VisiblePosition = 8;
            band.Columns["SyncButton"].Header.VisiblePosition = 9;

            band.Columns["Column"].Hidden = true;
            band.Columns["Span"].Hidden = true;

            //
            // Behavior
            // 
            band.UseRowLayout = true;
            band.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
            band.Override.DefaultRowHeight = 12;
            band.ColHeaderLines = 1;
            band.RowLayoutStyle = Infragistics.Win.UltraWinGrid.RowLayoutStyle.ColumnLayout;
            band.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.Both;
            int h = Convert.ToInt32(Math.Ceiling((float)band.Header.Height * 0.8));

            foreach (Infragistics.Win.UltraWinGrid.UltraGridColumn column in layout.Bands[0].Columns)
            {
                column.RowLayoutColumnInfo.PreferredCellSize = new System.Drawing.Size(column.Width, 1);
                column.RowLayoutColumnInfo.PreferredLabelSize = new System.Drawing.Size(column.Width, h);
                column.RowLayoutColumnInfo.MinimumLabelSize = new System.Drawing.Size(column.Width, h);
            }


            band.Override.DefaultRowHeight = band.Header.Height;
            band.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Standard;
            layout.MaxColScrollRegions = 1;
            layout.MaxRowScrollRegions = 1;
            layout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            layout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            band.Override.HeaderAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.None;
            band.Override.GroupByRowAppearance.BackColor = band.Override.HeaderAppearance.BackColor;
            band.Override.GroupByRowAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.None;
            layout.GroupByBox.Hidden = true;

            layout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.True;
            layout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            layout.Override.SelectTypeGroupByRow = Infragistics.Win.UltraWinGrid.SelectType.None;
            layout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            layout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            layout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            layout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            layout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            layout.Override.HeaderAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
            layout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.Synchronized;
            layout.RowConnectorStyle = Infragistics.Win.UltraWinGrid.RowConnectorStyle.Dotted;
            layout.Override.RowFilterMode = Infragistics.Win.UltraWinGrid.RowFilterMode.AllRowsInBand;
            layout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.True;
            layout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;

            foreach (Infragistics.Win.UltraWinGrid.UltraGridColumn column in band.Columns)
                column.Header.Appearance.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;

        }
    }
}
