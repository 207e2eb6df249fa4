/*
 * Holds helper members of an analysis grid panel: copying the selected rows as tab-separated text,
 * moving between group-by rows, matching an id against a ';' list, theming the grid and its
 * controls, and binding the grid to its load-on-demand data source. ApplyLayoutTheme saves the
 * themed row back colour in highlightColor. ApplyInfoColors replaces that colour, and
 * ApplyGroupBoxColors puts the saved value back, so ApplyLayoutTheme has to run first for the
 * restore to carry the themed colour. The data source handlers turn off cell caching, and the rest
 * of the handlers are left empty.
 */
namespace Analysis
{
    using Infragistics.Win;
    using Infragistics.Win.UltraWinDataSource;
    using Infragistics.Win.UltraWinGrid;
    using TalreLio.Core;
    using TalreLio.Core.Services;
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Text;
    using System.Windows.Forms;

    internal sealed partial class AnalysisGridPanel : RuleGridBase
    {
        /// <summary>
        /// Returns an empty string when there is no layout or no selection. Otherwise it writes one
        /// line per selected row, walking band 0's visible columns from left to right and skipping
        /// the CorrectButton column. Every field is followed by a tab, including the last one. For
        /// example, visible columns holding "x" and null give "x\t\t" and then a newline.
        /// </summary>
        private string BuildCorrectionText()
        {
            StringBuilder builder = new StringBuilder();
            if (this.DisplayLayout == null)
            {
                return builder.ToString();
            }
            if (this.Selected == null)
            {
                return builder.ToString();
            }
            UltraGridBand band = this.DisplayLayout.Bands[0];
            SelectedRowsCollection rows = this.Selected.Rows;
            if (rows != null)
            {
                int num = rows.Count;
                for (int i = 0; i < num; i++)
                {
                    UltraGridRow row = rows[i];
                    // The column walk starts again at the first visible column of the active
                    // column scroll region for each row, so every line has the same column order.
                    UltraGridColumn column = band.GetFirstVisibleCol(this.ActiveColScrollRegion, true);
                    while (column != null)
                    {
                        if (!column.Hidden && (column.Key != "CorrectButton"))
                        {
                            // Only string values are copied; a cell holding null or a non-string
                            // value adds an empty field, so later cells in that row keep their
                            // columns.
                            string str = row.Cells[column.Key].Value as string;
                            if (str != null)
                            {
                                builder.Append(str);
                            }
                            builder.Append("\t");
                        }
                        column = column.GetRelatedVisibleColumn(VisibleRelation.Next);
                    }
                    builder.Append(Environment.NewLine);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns null for data rows and for group-by rows that have nowhere to go, so callers
        /// must handle null.
        /// </summary>
        private UltraGridRow FindNavigationRow(UltraGridRow currentRow)
        {
            UltraGridGroupByRow row = currentRow as UltraGridGroupByRow;
            // A group-by row on the column captioned "File" jumps to the next file group and never
            // descends into its children.
            if ((row != null) && (row.Column != null) && (row.Column.Header != null) && (row.Column.Header.Caption == "File"))
            {
                if (row.HasNextSibling())
                {
                    return row.GetSibling(SiblingRow.Next);
                }
                // Climbs only one level. If the parent group is also the last of its siblings, the
                // result is null rather than a group further up.
                row = row.ParentRow as UltraGridGroupByRow;
                if ((row != null) && row.HasNextSibling())
                {
                    return row.GetSibling(SiblingRow.Next);
                }
                return null;
            }
            // Any other group-by row goes to its first child, or to its next sibling when it has
            // no children.
            if (row != null)
            {
                if (row.HasChild())
                {
                    return row.GetChild(ChildRow.First);
                }
                if (row.HasNextSibling())
                {
                    return row.GetSibling(SiblingRow.Next);
                }
            }
            return null;
        }

        private void HandleMouseSelection(int value)
        {
            Point position = Control.MousePosition;
            // ElementFromPoint works in the grid's client coordinates, so the screen position is
            // converted first.
            Point point2 = base.PointToClient(position);
            Point cursorPosition = Cursor.Position;
            NativeMethods.Point2 nativePosition = default(NativeMethods.Point2);
            NativeMethods.GetCursorPos(ref nativePosition);
            Infragistics.Win.UltraWinGrid.Selected selected = this.Selected;
            if (selected != null)
            {
                SelectedRowsCollection rows = selected.Rows;
                if ((rows != null) && (rows.Count == 1))
                {
                    UltraGridRow row = rows[0];
                }
            }
            UIElement element = this.DisplayLayout.UIElement.ElementFromPoint(point2);
            if (element != null)
            {
                // GetContext searches the hit element and the elements that contain it, so a click
                // on a cell's text still resolves to the cell and then to its row.
                UltraGridCell context = element.GetContext(typeof(UltraGridCell)) as UltraGridCell;
                if (context != null)
                {
                    UltraGridRow row2 = element.GetContext(typeof(UltraGridRow)) as UltraGridRow;
                }
            }
        }

        /// <summary>
        /// With no ';' in the list, the whole list must equal the id, ignoring case. With a ';',
        /// one of the ';'-separated tokens must equal the id, ignoring case.
        /// </summary>
        private static bool ContainsToken(string originalIdList, string id)
        {
            if (originalIdList != null)
            {
                if (originalIdList.IndexOf(';') < 0)
                {
                    return string.Equals(originalIdList, id, StringComparison.OrdinalIgnoreCase);
                }
                // Tokens are not trimmed, so "a; b" does not match "b". By contrast, "A;b" with id
                // "B" returns true.
                foreach (string token in originalIdList.Split(';'))
                {
                    if (string.Equals(token, id, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
            // A null list never matches.
            return false;
        }

        /// <summary>
        /// The base theme is applied before the overrides, so these colours win. With no
        /// ThemeService registered, the method returns after the base theme and changes nothing
        /// else.
        /// </summary>
        protected internal override void ApplyLayoutTheme(UltraGridLayout layout)
        {
            ThemeService service = (ThemeService) ServiceManager.Services.GetService(typeof(ThemeService));
            base.ApplyLayoutTheme(layout);
            if (service == null)
            {
                return;
            }
            layout.CaptionAppearance.BackColor = service.GetThemedColor("EditorCaptionBackColor", SystemColors.Control);
            layout.CaptionAppearance.BorderAlpha = Alpha.Transparent;
            layout.Override.RowAppearance.BackColor = service.GetGroupBoxBackColor();
            // For these Constants.Version values, the clear-all, add and apply-all buttons and the
            // category editor are disabled and given plain-text and button-face colours. The
            // caption also takes the grid heading colours, replacing the caption colour set just
            // above.
            if (((Constants.Version == "11.0") || (Constants.Version == "12.0")) || ((Constants.Version == "14.0") || (Constants.Version == "15.0")))
            {
                layout.CaptionAppearance.ForeColor = service.GetGridHeadingTextColor();
                layout.CaptionAppearance.BackColor = service.GetGridHeadingBackColor();
                this.clearAllButton.Enabled = false;
                this.addButton.Enabled = false;
                this.applyAllButton.Enabled = false;
                this.categoryEditor.Enabled = false;
                this.categoryEditor.BackColor = this.categoryEditor.ItemAppearance.BackColor = this.categoryEditor.Appearance.BackColor = service.GetPlainTextBackColor();
                this.captionLabel.ForeColor = this.categoryEditor.ForeColor = this.categoryEditor.ItemAppearance.ForeColor = this.batchCorrectionCheckBox.ForeColor = this.clearAllButton.Appearance.ForeColor = this.addButton.Appearance.ForeColor = this.applyAllButton.Appearance.ForeColor = service.GetPlainTextForeColor();
                this.clearAllButton.Appearance.BackColor = this.addButton.Appearance.BackColor = this.applyAllButton.Appearance.BackColor = service.GetButtonFaceColor();
                this.clearAllButton.Appearance.BorderColor = this.addButton.Appearance.BorderColor = this.applyAllButton.Appearance.BorderColor = service.GetButtonShadowColor();
                this.clearAllButton.ButtonStyle = this.addButton.ButtonStyle = this.applyAllButton.ButtonStyle = UIElementButtonStyle.Button3D;
            }
            // The colour is read from the grid's own DisplayLayout, not from the layout argument.
            // ApplyGroupBoxColors later restores this saved value.
            this.highlightColor = this.DisplayLayout.Override.RowAppearance.BackColor;
            // The label is only rebuilt when it already holds HTML, so an empty label stays empty.
            // The CriticalError theme colour, or red when the theme has none, is put into
            // AnalysisRequiredHtmlFormat as an HTML colour string.
            if ((this.analysisLabel.Html != null) && (this.analysisLabel.Html.Length > 0))
            {
                this.analysisLabel.Html = string.Format(CultureInfo.CurrentCulture, AnalysisRequiredHtmlFormat, ColorTranslator.ToHtml(service.GetThemedColor("CriticalError", Color.Red)));
            }
        }

        /// <summary>
        /// Writes to DisplayLayout whatever layout is passed. It replaces the row colour that
        /// ApplyGroupBoxColors can restore later.
        /// </summary>
        private void ApplyInfoColors(UltraGridLayout layout)
        {
            ThemeService service = (ThemeService) ServiceManager.Services.GetService(typeof(ThemeService));
            this.DisplayLayout.Override.RowAppearance.BackColor = service.GetThemedColor("Info", SystemColors.Info);
            this.DisplayLayout.Override.RowAppearance.BorderColor = service.GetPlainTextForeColor();
        }

        /// <summary>
        /// Restores whatever ApplyLayoutTheme last stored in highlightColor and sets a group-box
        /// border colour.
        /// </summary>
        private void ApplyGroupBoxColors(UltraGridLayout layout)
        {
            ThemeService service = (ThemeService) ServiceManager.Services.GetService(typeof(ThemeService));
            layout.Override.RowAppearance.BackColor = this.highlightColor;
            layout.Override.RowAppearance.BorderColor = service.GetThemedColor("GroupBoxBorderColor", SystemColors.Control);
        }

        private void ConfigureGridBehavior()
        {
            // With LoadOnDemand, grid rows are created as they scroll into view instead of all at
            // once when analysisData is bound.
            this.DisplayLayout.LoadStyle = LoadStyle.LoadOnDemand;
            this.DataSource = this.analysisData;
            // Immediate scrolling redraws the rows while the scroll thumb is being dragged.
            this.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
        }

        private void OnInitializeDataRow(object sender, InitializeDataRowEventArgs e)
        {
        }

        private void OnCellDataRequested(object sender, CellDataRequestedEventArgs e)
        {
            // With caching off, the data source keeps no copy of the value and raises this event
            // again each time the cell is read.
            e.CacheData = false;
        }

        private void OnCellDataUpdating(object sender, CellDataUpdatingEventArgs e)
        {
            // The same applies to updates: the new value is not stored in the data source's cache.
            e.CacheData = false;
        }

        private void OnRowAdding(object sender, RowAddingEventArgs e)
        {
        }

        private void OnRowDeleting(object sender, RowDeletingEventArgs e)
        {
        }

        private void OnRowBeginEdit(object sender, RowBeginEditEventArgs e)
        {
        }

        private void OnRowCancelEdit(object sender, RowCancelEditEventArgs e)
        {
        }

        private void OnRowEndEdit(object sender, RowEndEditEventArgs e)
        {
        }

        private delegate void StatusTextHandler(string text, bool visible);

        private delegate void ApplyCorrectionStateHandler(bool checkAllButtonEnabled, bool clearAllButtonEnabled);
    }
}
