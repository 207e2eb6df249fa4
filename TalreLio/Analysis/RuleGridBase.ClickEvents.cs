/*
 * Wires the grid's mouse and filter events to its behaviour. Filter drop-downs are trimmed per
 * column before they open. A click is hit-tested at the cursor and routed one of three ways: to
 * the correction drop-down, to the correction panel, or to the presenter's row details for a rule
 * row or group-by row. Hover and leave events on cell elements drive cell activation and reset
 * search state. Overridable hooks (OnBandEvent, IsCellCorrectable) do nothing in this base class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Analysis
{
    abstract partial class RuleGridBase : UltraGrid
    {
        private void PopulateFilterDropDown(object sender, BeforeRowFilterDropDownEventArgs e)
        {
            // Every RemoveAt shifts the later entries down, so repeating the same index removes a
            // consecutive run. For items A,B,C,D,E, three RemoveAt(1) calls leave A,E, and two
            // RemoveAt(2) calls leave A,B,E. Each trim assumes the list is long enough for its
            // removals.
            switch (e.Column.Key)
            {
                case "SeverityImage":
                    e.ValueList.ValueListItems.RemoveAt(1);
                    e.ValueList.ValueListItems.RemoveAt(1);
                    e.ValueList.ValueListItems.RemoveAt(1);

                    // After the trim, only entries from the column's own value list whose display
                    // text is "None" are appended, with their data values. The severity filter
                    // therefore offers just that choice beyond the kept defaults.
                    if (e.Column.ValueList is ValueList valueList)
                    {
                        ValueListItemsCollection items = valueList.ValueListItems;
                        for (int i = 0, iCount = items.Count; i < iCount; i++)
                        {
                            ValueListItem item = items[i];
                            if (item.DisplayText == "None")
                            {
                                e.ValueList.ValueListItems.Add(item.DataValue, item.DisplayText);
                            }
                        }
                    }
                    return;
                case "Author":
                case "Email":
                case "Url":
                case "ViolationDescription":
                case "CorrectDescription":
                    return;
                case "Title":
                case "SelectedCorrectionIndex":
                case "ItemName":
                case "ID":
                case "LineNumber":
                case "ItemType":
                case "File":
                case "Project":
                case "Name":
                    e.ValueList.ValueListItems.RemoveAt(2);
                    e.ValueList.ValueListItems.RemoveAt(2);
                    return;
            }

            e.ValueList.ValueListItems.RemoveAt(1);
            e.ValueList.ValueListItems.RemoveAt(1);
            e.ValueList.ValueListItems.RemoveAt(1);
        }

        /// <summary>
        /// Despite the name, this only ever sets Expanded to true, so an expanded row stays
        /// expanded; group-by rows are left as they are.
        /// </summary>
        private void ToggleCellRow(object sender, CellEventArgs e)
        {
            UltraGridRow row = e.Cell.Row;
            if (!row.IsGroupByRow)
            {
                row.Expanded = true;
            }
        }

        private void HandleGridClick(object sender, EventArgs e)
        {
            // A failure to take focus is ignored so the click is still handled.
            try
            {
                this.Focus();
            }
            catch (Exception)
            {
            }

            ResetSearchState();

            // Cursor.Position is in screen coordinates and must be converted before hit-testing
            // the grid's layout element.
            Point point = Cursor.Position;
            point = this.PointToClient(point);
            UIElement element = this.DisplayLayout.UIElement.ElementFromPoint(point);
            if (element == null)
            {
                return;
            }

            UltraGridCell cell = element.GetContext(typeof(UltraGridCell)) as UltraGridCell;
            if (cell != null)
            {
                if (cell.Column.Key == "SelectedCorrectionIndex")
                {
                    ValueList valueList = cell.Row.Cells["SelectedCorrectionIndex"].ValueList as ValueList;
                    if (valueList != null)
                    {
                        int count = valueList.ValueListItems.Count;
                        if (count > 0)
                        {
                            // A single non-empty entry is a special case; any other non-empty list
                            // simply opens the drop-down below.
                            if (count == 1)
                            {
                                if (valueList.ValueListItems[0].DisplayText.Length > 0)
                                {
                                    if (valueList.ValueListItems[0].DisplayText == "see description...")
                                    {
                                        // This cast assumes the grid sits exactly three parent
                                        // levels below an AnalyzeFilesPanel.
                                        AnalyzeFilesPanel panel = (AnalyzeFilesPanel)this.Parent.Parent.Parent;
                                        panel.SetPanelVisible(true);
                                        return;
                                    }

                                    IRule correctableRule = cell.Row.ListObject as IRule;
                                    if (correctableRule != null)
                                    {
                                        // If the rule is not yet correctable and its CanCorrect
                                        // cell is editable, the first click enables correction
                                        // instead of opening the list. The row is then
                                        // re-initialized and reactivated, and pending messages are
                                        // pumped so the grid repaints before returning.
                                        if (cell.Row.Cells["CanCorrect"].Activation != Activation.NoEdit)
                                        {
                                            if (!correctableRule.CanCorrect)
                                            {
                                                correctableRule.CanCorrect = true;
                                                cell.Row.Refresh(RefreshRow.FireInitializeRow);
                                                OnCellActivate(this, new CellEventArgs(cell));
                                                Application.DoEvents();
                                                return;
                                            }
                                        }
                                    }
                                }
                            }

                            // Reached when there are several entries, one empty entry, or a
                            // correctable rule. When the value list is missing or empty, control
                            // falls through to row selection instead.
                            cell.DroppedDown = true;
                            return;
                        }
                    }
                }

                UltraGridRow row = cell.Row;
                if (row != null)
                {
                    IRule rule = row.ListObject as IRule;
                    // Rule rows show details only outside the three listed grid types. Group-by
                    // rows below have no such exclusion.
                    if (rule != null && !(this is ExcludedViolationsLayout) && !(this is ExcludedRulesGrid) && !(this is AnalysisGridPanel))
                    {
                        try
                        {
                            // If showing the tool window fails, the details are still shown and
                            // the row is still selected.
                            this.ResultsHost.Presenter.ShowToolWindow();
                        }
                        catch (Exception)
                        {
                        }

                        this.ResultsHost.Presenter.ShowRowDetails(row);
                        SelectRow(row);
                    }
                }
            }
            else if (element.SelectableItem is UltraGridGroupByRow groupByRow)
            {
                try
                {
                    this.ResultsHost.Presenter.ShowToolWindow();
                }
                catch (Exception)
                {
                }

                this.ResultsHost.Presenter.ShowRowDetails(groupByRow);
                SelectRow(groupByRow);
            }
        }

        private void HandleBeforeSortChange(object sender, BeforeSortChangeEventArgs e)
        {
        }

        private void HandleAfterColPosChanged(object sender, AfterColPosChangedEventArgs e)
        {
            // After a column is moved, the tool window is shown again; the host and presenter are
            // checked for null first.
            if (this.ResultsHost != null)
            {
                if (this.ResultsHost.Presenter != null)
                {
                    try
                    {
                        this.ResultsHost.Presenter.ShowToolWindow();
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Hook for derived grids; the base does nothing.
        /// </summary>
        protected virtual void OnBandEvent(object sender, BandEventArgs e)
        {
        }

        private void InitializeHelp(object sender, EventArgs e)
        {
            // An exception at any step skips the remaining ones, so the refresh timer starts only
            // if the tooltip was fully set up.
            try
            {
                helpSetup = new CustomTooltip(this);
                helpSetup.Text = HelpFile;
                helpSetup.ToolTipTitle = HelpTopic;
                helpSetup.Position = Mode.Low;
                helpSetup.Recreate();
                refreshTimer.Start();
            }
            catch (Exception)
            {
            }
        }

        private void HandleCellHover(object sender, UIElementEventArgs e)
        {
            // Only cell elements matter; hovering headers or other parts is ignored.
            if (!(e.Element is CellUIElement))
            {
                return;
            }

            if (e.Element.GetContext(typeof(UltraGridCell)) is UltraGridCell cell)
            {
                HandleCellActivation(cell);
            }
        }

        private void HandleCellLeave(object sender, UIElementEventArgs e)
        {
            if (!(e.Element is CellUIElement))
            {
                return;
            }

            // Leaving a cell element clears the search state, just as a click does.
            ResetSearchState();
        }

        /// <summary>
        /// Base grids treat no cell as correctable; derived grids override this.
        /// </summary>
        protected virtual bool IsCellCorrectable(UltraGridCell cell)
        {
            return false;
        }
    }
}
