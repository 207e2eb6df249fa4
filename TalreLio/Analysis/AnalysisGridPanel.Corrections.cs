/*
 * Handles the correction columns of a rule grid, and uses timers to delay work and to flash the
 * group-by box. A click on a correction cell checks that a solution is loaded, lets the rule ask
 * for analysis, and selects only the clicked row. It then runs a RuleCorrectionCommand built from
 * the rule's chosen correction index. Each row's drop-down list is filled from the rule's
 * correction options. IsCellCorrectable and OnShowTimerTick share gridCell to decide when to show
 * the "Action" help popup.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;


namespace Analysis
{
    internal sealed partial class AnalysisGridPanel : RuleGridBase
    {
        protected override void OnHoverRuleRow(object sender, EventArgs e)
        {
            Point mousePosition = Control.MousePosition;
            // Control.MousePosition is in screen coordinates, so it is converted to client
            // coordinates before the layout hit test.
            mousePosition = this.PointToClient(mousePosition);

            HandleMouseSelection(0);

            UIElement element = this.DisplayLayout.UIElement.ElementFromPoint(mousePosition);

            if (element != null)
            {
                UltraGridCell cell = element.GetContext(typeof(UltraGridCell)) as UltraGridCell;

                if (cell != null)
                {
                    // In the three correction columns the base hover behaviour is skipped, so the
                    // base class never sees hovers over those cells.
                    if (cell.Column.Key == "CorrectButton" ||
                        cell.Column.Key == "CanCorrect" ||
                        cell.Column.Key == "SelectedCorrectionIndex")
                        return;
                    base.OnHoverRuleRow(sender, e);
                }
            }
        }

        protected override void OnAfterRowFilterChanged(object sender, AfterRowFilterChangedEventArgs e)
        {
            base.OnAfterRowFilterChanged(sender, e);
            // Correction state is computed again after the base filter handling, so it matches the
            // rows the new filter leaves.
            ComputeCorrectionState();
        }

        private void ApplyCellCorrection(object sender, CellEventArgs e)
        {
            AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

            // With no solution loaded, the user is asked to analyze one and no correction runs.
            if (analyzeService.IsEmptySolution)
            {
                CorrectionHelper.AskToAnalyzeSolution();
                return;
            }

            UltraGridCell cell = e.Cell;
            cell.Activation = Activation.NoEdit;

            Application.DoEvents();

            if (cell != null)
            {
                UltraGridRow clickedRow = cell.Row;

                if (clickedRow != null)
                {
                    IRule rule = clickedRow.ListObject as IRule;

                    if (rule != null)
                    {
                        try
                        {
                            // Rule.Cleanup runs in the finally block, even when PromptForAnalysis
                            // returns true and the method leaves early.
                            rule.Deserialize();

                            if (CorrectionHelper.PromptForAnalysis(rule, false))
                                return;
                        }
                        finally
                        {
                            rule.Cleanup();
                        }

                        try
                        {
                            // The clicked row becomes the only selected row and the active row, so
                            // the selection points at it before the command runs.
                            this.Selected.Rows.Clear();
                        }
                        catch (Exception ex)
                        {
                        }

                        this.Selected.Rows.Add(clickedRow);

                        this.ActiveRow = clickedRow;

                        IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                        // When the property is false or missing, the rule's CanCorrect is set to
                        // true and read back. If it still reads false, no correction runs.
                        bool doWeWantToCheckTheProtectedScriptBeforeApplyingCertainCorrections = propertyService.GetProperty("AllowBatchCorrectionAction", false);

                        if (doWeWantToCheckTheProtectedScriptBeforeApplyingCertainCorrections == false)
                        {
                            IRule rowRule = clickedRow.ListObject as IRule;

                            if (rowRule != null)
                            {
                                if (rowRule.CanCorrect == false)
                                {
                                    rowRule.CanCorrect = true;

                                    if (rowRule.CanCorrect == false)
                                        return;
                                }
                            }
                        }

                        // The command number is the selected correction index plus a fixed offset.
                        // For example, index 2 gives 12834.
                        uint cbn = (uint)rule.SelectedCorrectionIndex + 12832u;

                        // The using block disposes the command right after it processes its single
                        // call.
                        using (RuleCorrectionCommand command = new RuleCorrectionCommand(cbn, IntPtr.Zero))
                        {
                            command.ProcessMessage(IntPtr.Zero, IntPtr.Zero);
                        }
                    }
                }
            }
        }

        protected override void OnBandEvent(object sender, BandEventArgs e)
        {
            // Band events turn refreshTimer on. OnSuppressTimerTick turns it off again before it
            // calls OnAnalysisStateChanged(true).
            refreshTimer.Enabled = true;
            base.OnBandEvent(sender, e);
        }

        private void OnShowTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The popup is shown only once gridCell has been set. The cell that
                // IsCellCorrectable accepts at once is the same gridCell.
                if (gridCell != null)
                {
                    animationTimer.Enabled = false;

                    SearchState.Show("Action", this, gridCell);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void OnSuppressTimerTick(object sender, EventArgs e)
        {
            try
            {
                refreshTimer.Enabled = false;

                OnAnalysisStateChanged(true);
            }
            catch (Exception ex)
            {
            }
        }

        private void OnDebounceTimerTick(object sender, EventArgs e)
        {
            try
            {
                // isActive stops a second tick from running this body while Application.DoEvents
                // below pumps messages.
                if (isActive)
                    return;

                isActive = true;

                debounceTimer.Enabled = false;

                blinkStep++;

                // Each tick switches the group-by box between the info colours with a solid border
                // and the group-box colours with no border.
                if (this.DisplayLayout.GroupByBox.Appearance.BackColor == highlightColor)
                {
                    ApplyInfoColors(this.DisplayLayout);
                    this.DisplayLayout.GroupByBox.BorderStyle = UIElementBorderStyle.Solid;
                }
                else
                {
                    ApplyGroupBoxColors(this.DisplayLayout);
                    this.DisplayLayout.GroupByBox.BorderStyle = UIElementBorderStyle.None;
                }

                Application.DoEvents();

                // The timer is turned back on only while blinkStep is below 6. Once blinkStep
                // reaches 6, the flashing stops.
                if (blinkStep < 6)
                    debounceTimer.Enabled = true;

                isActive = false;
            }
            catch (Exception ex)
            {
            }
        }

        protected override bool IsCellCorrectable(UltraGridCell cell)
        {
            // Only the SelectedCorrectionIndex column can be correctable. Every other column
            // returns false.
            if (cell.Column.Key == "SelectedCorrectionIndex")
            {
                HelpFile = "Action";

                if (cell.Equals(gridCell))
                    return true;

                ValueList valueList = cell.Row.Cells["SelectedCorrectionIndex"].ValueList as ValueList;

                if (valueList != null)
                {
                    int count = valueList.ValueListItems.Count;

                    // A drop-down with at least one item makes the cell correctable. If the shown
                    // text is cut off, the "Action" popup also opens for that cell.
                    if (count > 0)
                    {
                        if (IsTextTruncated(cell))
                            SearchState.Show(HelpFile, this, cell);

                        return true;
                    }
                }
            }

            return false;
        }

        private void PopulateCorrectionList(ref ValueList valueList, IRule rule)
        {
            // With a null rule, the caller's ValueList is left as it was. Otherwise it is replaced
            // with a new list.
            if (rule != null)
            {
                valueList = new Infragistics.Win.ValueList();

                string[] correctionOptions = null;

                try
                {
                    // If reading the options throws, correctionOptions stays null and the
                    // placeholder branch below applies.
                    correctionOptions = rule.AutoCorrectionOptions;
                }
                catch
                {
                }

                AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));

                if (correctionOptions != null && correctionOptions.Length > 0)
                {
                    int j = correctionOptions.Length;

                    // Item data values are the option positions, so they match
                    // SelectedCorrectionIndex. For example, options {"A","B"} give items (0,"A")
                    // and (1,"B").
                    for (int i = 0; i < j; i++)
                        valueList.ValueListItems.Add(i, correctionOptions[i]);
                }
                else if (!analyzeService.IsEmptySolution)
                {
                    // With no options but a loaded solution, a single blank item at 0 is added.
                    // For an empty solution, the list stays empty.
                    valueList.ValueListItems.Add(0, "  ");
                }
            }
        }
    }
}
