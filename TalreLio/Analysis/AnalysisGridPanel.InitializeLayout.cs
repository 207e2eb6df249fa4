/*
 * Sets up the analysis grid's columns and selection when the grid raises its layout-initialization
 * event, reading the AllowBatchCorrectionAction property from the property service. A read-only
 * grid gets only extended row selection, a severity value list and the CanCorrect visibility, then
 * returns before the base layout runs. An editable grid runs the base layout and theme first, then
 * styles the correction columns. It adds a fixed-width button column once, places the three
 * correction columns side by side, and bolds the Project and File cells and the group-by box.
 */
#region Using Directives

using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.CodeObjectModel.Reflection;

#endregion

namespace Analysis
{
	internal sealed partial class AnalysisGridPanel : RuleGridBase
    {
        #region Protected Methods

        /// <summary>
        /// Overrides the base handler so it can decide whether the shared base layout runs at all,
        /// depending on isReadOnly.
        /// </summary>
        protected override void HandleInitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // The service is only used to read the AllowBatchCorrectionAction flag, which every
            // path reads to decide whether CanCorrect is shown.
            var propertyService = (IPropertyService)(ServiceManager.Services.GetService(typeof(IPropertyService)));

            UltraGridLayout layout = e.Layout;

            // Only the first band is configured, so all column lookups below refer to its columns.
            UltraGridBand band = layout.Bands[0];

            // The read-only path never calls the base handler or the theme, so it only adjusts
            // selection and the two columns below.
            if (isReadOnly)
            {
                layout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;

                // SeverityImage is checked before use because the band may not contain it, whereas
                // CanCorrect is looked up directly.
                if (band.Columns.Exists("SeverityImage"))
                {
                    PopulateSeverityValueList(layout, band.Columns["SeverityImage"]);
                }

                // The flag defaults to false when unset, so CanCorrect stays hidden unless batch
                // correction is explicitly allowed.
                band.Columns["CanCorrect"].Hidden = !propertyService.GetProperty("AllowBatchCorrectionAction", false);

                return;
            }

            // The base layout runs first so the column settings made after it take effect over
            // whatever it sets.
            base.HandleInitializeLayout(sender, e);

            if (isReadOnly)
            {
                if (band.Columns.Exists("DefaultCorrectionOptionIndex"))
                {
                    band.Columns.Remove("DefaultCorrectionOptionIndex");

                    UltraGridColumn actions = band.Columns.Add("SelectedCorrectionIndex", "Action");
                    actions.DataType = typeof(int);
                    actions.Hidden = false;
                    actions.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                    actions.CellAppearance.TextHAlign = HAlign.Left;
                    actions.CellAppearance.TextVAlign = VAlign.Middle;

                    actions.Header.Caption = "Action";
                    actions.ColumnChooserCaption = "Action";
                    actions.Width = 200;
                    actions.MinWidth = 30;

                    actions.Style = ColumnStyle.DropDownList;
                    actions.ButtonDisplayStyle = ButtonDisplayStyle.Always;
                    actions.TabStop = false;

                    actions.Header.VisiblePosition = 14;
                    actions.Header.Appearance.BackColorAlpha = Alpha.Transparent;
                }

                if (band.Columns.Exists("SelectedCorrectionIndex"))
                {
                    band.Columns["SelectedCorrectionIndex"].Hidden = false;
                }

                // do I have correction? (do I have anything to batch correct....)
                band.Columns["CanCorrect"].Hidden = !propertyService.GetProperty("AllowBatchCorrectionAction", false);

                return;
            }

            ApplyLayoutTheme(layout);

            if (!isReadOnly)
            {
                // Same visibility rule as the read-only path, and the column is kept out of the
                // chooser so users cannot show it when the flag hides it.
                band.Columns["CanCorrect"].Hidden = !propertyService.GetProperty("AllowBatchCorrectionAction", false);

                band.Columns["CanCorrect"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                // The action column is always shown in an editable grid and cannot be hidden from
                // the chooser.
                band.Columns["SelectedCorrectionIndex"].Hidden = false;
                band.Columns["SelectedCorrectionIndex"].ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;

                // The column that will then show the "Can Auto Correct" status
                band.Columns["CanCorrect"].CellAppearance.TextHAlign = HAlign.Center;
                band.Columns["CanCorrect"].CellAppearance.TextVAlign = VAlign.Middle;
                band.Columns["CanCorrect"].Header.Caption = "Correct";
                band.Columns["CanCorrect"].ColumnChooserCaption = "Correct";

                band.Columns["CanCorrect"].Width = 70;
                band.Columns["CanCorrect"].MinWidth = 20;
                // A fixed header keeps the column in view while the other columns scroll
                // horizontally.
                band.Columns["CanCorrect"].Header.Fixed = true;

                band.Columns["CanCorrect"].AutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;

                // Any customized corrections
                band.Columns["SelectedCorrectionIndex"].CellAppearance.TextHAlign = HAlign.Left;
                band.Columns["SelectedCorrectionIndex"].CellAppearance.TextVAlign = VAlign.Middle;
                band.Columns["SelectedCorrectionIndex"].Header.Caption = "Action";
                band.Columns["SelectedCorrectionIndex"].ColumnChooserCaption = "Action";

                band.Columns["SelectedCorrectionIndex"].Width = 200;
                band.Columns["SelectedCorrectionIndex"].MinWidth = 30;

                // The drop-down list only allows choosing a listed value, with no free typing, and
                // its button shows on every row.
                band.Columns["SelectedCorrectionIndex"].Style = ColumnStyle.DropDownList;
                band.Columns["SelectedCorrectionIndex"].ButtonDisplayStyle = ButtonDisplayStyle.Always;
                band.Columns["SelectedCorrectionIndex"].TabStop = false;

                // Checked so that initializing the layout again does not add a second
                // CorrectButton column.
                if (!band.Columns.Exists("CorrectButton"))
                {
                    int dpi = GuiHelper.GetDPI();
                    // The base width of 55 pixels is scaled from 96 dpi using integer arithmetic,
                    // so 120 dpi gives 55*120 = 6600, and 6600/96 = 68.
                    int width = (int)Math.Round((float)(55 * dpi / 96));
                    UltraGridColumn colCorrectButton = band.Columns.Add("CorrectButton", String.Empty);
                    colCorrectButton.Hidden = false;
                    colCorrectButton.Header.FixedHeaderIndicator = FixedHeaderIndicator.None;
                    colCorrectButton.SortIndicator = SortIndicator.Disabled;
                    colCorrectButton.Style = ColumnStyle.Button;
                    colCorrectButton.ButtonDisplayStyle = ButtonDisplayStyle.Always;
                    // Width, MinWidth and MaxWidth are all equal, which locks the button column
                    // against resizing.
                    colCorrectButton.Width = width;
                    colCorrectButton.MinWidth = width;
                    colCorrectButton.MaxWidth = width;
                    colCorrectButton.CellAppearance.TextHAlign = HAlign.Center;
                    colCorrectButton.CellAppearance.TextVAlign = VAlign.Middle;
                    colCorrectButton.TabStop = false;
                    colCorrectButton.AllowGroupBy = DefaultableBoolean.False;
                    colCorrectButton.AutoSizeMode = ColumnAutoSizeMode.None;
                    colCorrectButton.Header.Fixed = true;
                    colCorrectButton.ExcludeFromColumnChooser = ExcludeFromColumnChooser.True;
                    colCorrectButton.Header.Appearance.BackColorAlpha = Alpha.Transparent;
                }

                // Positions 12, 14 and 16 keep the columns in the order CanCorrect, action, then
                // button.
                band.Columns["CanCorrect"].Header.VisiblePosition = 12;
                band.Columns["SelectedCorrectionIndex"].Header.VisiblePosition = 14;
                band.Columns["CorrectButton"].Header.VisiblePosition = 16;

                DisplayLayout.Bands[0].Columns["Project"].CellAppearance.FontData.Bold = DefaultableBoolean.True;
                DisplayLayout.Bands[0].Columns["File"].CellAppearance.FontData.Bold = DefaultableBoolean.True;

                // The group-by box is shown without band labels, and its group buttons use a soft
                // raised border.
                layout.GroupByBox.Appearance.FontData.Bold = DefaultableBoolean.True;
                layout.GroupByBox.BandLabelBorderStyle = UIElementBorderStyle.None;
                layout.GroupByBox.ButtonBorderStyle = UIElementBorderStyle.RaisedSoft;
                layout.GroupByBox.ShowBandLabels = ShowBandLabels.None;
                layout.GroupByBox.Hidden = false;

                // Extended selection lets several rows be selected at once, as on the read-only
                // path.
                layout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
            }
        }

        #endregion
    }
}
