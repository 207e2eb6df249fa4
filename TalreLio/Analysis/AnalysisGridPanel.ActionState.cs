/*
 * Keeps the analysis grid's batch-correction buttons, caption and label in step with the rule rows
 * and the analysis service, and handles the grid's clicks, key presses and cell edits. State
 * changes reach OnStateChangedAsync, which queues ComputeCorrectionState on the UI thread. That
 * method scans the rows and passes two flags to ApplyCorrectionState, which sets the buttons and
 * then calls RefreshView. LoadButtonStates and OnShowDescriptionCheckedChanged read and write
 * persisted settings through the property service. SelectRowForFile moves the active row to the
 * group of rows for a given file.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.WinForms.Controls;

namespace Analysis
{
    internal sealed partial class AnalysisGridPanel : RuleGridBase
    {
        /// <summary>
        /// Recomputes the caption and the analysis label for the current solution state. Window
        /// painting is frozen meanwhile so the intermediate layout changes are not drawn one by
        /// one.
        /// </summary>
        internal void RefreshView()
        {
            // Nothing happens unless the control three levels up is an AnalyzeFilesPanel, because
            // its handle is the window that gets locked.
            AnalyzeFilesPanel panel = Parent.Parent.Parent as AnalyzeFilesPanel;
            if (panel != null)
            {
                // LockWindowUpdate stops the panel from repainting until the finally block unlocks
                // it with IntPtr.Zero. The unlock runs even if a service call throws, so the panel
                // never stays frozen.
                NativeMethods.LockWindowUpdate(panel.Handle);
                try
                {
                    AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
                    if (analyzeService != null)
                    {
                        // For an empty solution, the caption and label are shown only when the
                        // grid is bound to a non-empty RulesCollection. Otherwise the caption is
                        // hidden.
                        if (analyzeService.IsEmptySolution)
                        {
                            // A single space, unlike String.Empty in the other branch, gives the
                            // caption non-empty text while showing nothing readable.
                            Text = " ";
                            RulesCollection rules = DataSource as RulesCollection;
                            if (DisplayLayout != null && rules != null && rules.Count > 0)
                            {
                                DisplayLayout.CaptionVisible = DefaultableBoolean.True;
                                // Lets pending window messages run before the label is shown, so
                                // the caption change is processed first.
                                Application.DoEvents();
                                analysisLabel.Visible = true;
                            }
                            else
                            {
                                DisplayLayout.CaptionVisible = DefaultableBoolean.False;
                            }
                        }
                        else
                        {
                            Text = String.Empty;
                            if (DisplayLayout != null)
                            {
                                DisplayLayout.CaptionVisible = DefaultableBoolean.False;
                            }
                        }

                        Application.DoEvents();
                        OnAnalysisStateChanged(true);
                        // The label is hidden only for a non-empty solution. For an empty one it
                        // keeps the visibility set above.
                        if (!analyzeService.IsEmptySolution)
                        {
                            analysisLabel.Visible = false;
                        }
                    }
                }
                finally
                {
                    NativeMethods.LockWindowUpdate(IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Decides whether any row offers an automatic correction and whether any offers a manual
        /// one, then passes both flags to ApplyCorrectionState. While the correct-all command is
        /// correcting, it returns without changing the buttons.
        /// </summary>
        internal void ComputeCorrectionState()
        {
            uint correctAllCommandId = 8738u;
            CommandRegistryService registry = (CommandRegistryService)ServiceManager.Services.GetService(typeof(CommandRegistryService));
            CorrectAllCommand correctAllCommand = registry.FindCommand(correctAllCommandId) as CorrectAllCommand;
            if (correctAllCommand != null)
            {
                if (correctAllCommand.IsCorrecting())
                {
                    return;
                }
            }

            bool autoCorrections = false;
            bool manualCorrections = false;
            // Group-by rows are left out because they have no rule behind them. Only data rows are
            // scanned.
            UltraGridRow[] rows = Rows.GetAllNonGroupByRows();
            if (rows != null)
            {
                foreach (UltraGridRow row in rows)
                {
                    IRule rule = row.ListObject as IRule;
                    bool ruleCanCorrect = false;
                    int correctionCount = 0;
                    ActiveStatus status = default(ActiveStatus);
                    Activation activation = row.Activation;
                    string firstCorrection = String.Empty;
                    // A row without an IRule keeps correctionCount at 0, so it can never set
                    // either flag below.
                    if (rule != null)
                    {
                        ruleCanCorrect = rule.CanCorrect;
                        // The correction choices live in the value list of the
                        // SelectedCorrectionIndex cell. Its item count and its first display text
                        // decide the flags.
                        if (row.Cells.Exists("SelectedCorrectionIndex"))
                        {
                            ValueList corrections = row.Cells["SelectedCorrectionIndex"].ValueList as ValueList;
                            if (corrections != null)
                            {
                                if (corrections.ValueListItems != null)
                                {
                                    correctionCount = corrections.ValueListItems.Count;
                                    if (correctionCount > 0)
                                    {
                                        firstCorrection = corrections.ValueListItems[0].DisplayText;
                                    }
                                }
                            }
                        }
                        status = rule.Status;
                    }

                    // An automatic correction needs an editable, visible, active row whose rule
                    // can correct and which offers at least one correction.
                    if (!autoCorrections && activation != Activation.NoEdit)
                    {
                        if (!row.Hidden && status == ActiveStatus.Active)
                        {
                            if (ruleCanCorrect && correctionCount > 0)
                            {
                                autoCorrections = true;
                            }
                        }
                    }

                    if (!manualCorrections && activation != Activation.NoEdit)
                    {
                        // A manual correction is the reverse case: the rule cannot correct itself
                        // but still lists corrections. Rows flagged SkipOnCheckAll are skipped, as
                        // are rows whose first entry is the "see description..." placeholder.
                        if (!row.Hidden && status == ActiveStatus.Active && !ruleCanCorrect && correctionCount > 0)
                        {
                            if (rule.SkipOnCheckAll)
                            {
                                continue;
                            }
                            if (String.Equals(firstCorrection, "see description..."))
                            {
                                continue;
                            }
                            manualCorrections = true;
                        }
                    }

                    // The scan stops once both flags are true. Example: row A (CanCorrect, 2
                    // items) sets auto; row B (1 item, "see description...") is skipped; row C
                    // (not CanCorrect, 3 items) sets manual, and the loop breaks.
                    if (autoCorrections)
                    {
                        if (manualCorrections)
                        {
                            break;
                        }
                    }
                }
            }

            ApplyCorrectionState(manualCorrections, autoCorrections);
        }

        /// <summary>
        /// Applies the two flags to the buttons on the UI thread, then refreshes the caption and
        /// label through RefreshView.
        /// </summary>
        private void ApplyCorrectionState(bool manualCorrections, bool autoCorrections)
        {
            // When called from another thread, the call is re-posted synchronously through Invoke
            // with the same two flags, and this invocation returns.
            if (InvokeRequired)
            {
                Invoke(new ApplyCorrectionStateHandler(ApplyCorrectionState), new object[] { manualCorrections, autoCorrections });
                return;
            }

            // Each Enabled property is written only when it differs from the wanted value, which
            // avoids redundant assignments.
            if (clearAllButton.Enabled != autoCorrections)
            {
                clearAllButton.Enabled = autoCorrections;
            }
            if (addButton.Enabled != manualCorrections)
            {
                addButton.Enabled = manualCorrections;
            }
            // By this point clearAllButton.Enabled already equals autoCorrections, so
            // applyAllButton ends up matching autoCorrections.
            if (applyAllButton.Enabled != clearAllButton.Enabled)
            {
                applyAllButton.Enabled = autoCorrections;
            }
            categoryEditor.Enabled = true;
            // Even when automatic corrections exist, apply-all stays disabled for an empty
            // solution.
            if (applyAllButton.Enabled)
            {
                AnalyzeService analyzeService = (AnalyzeService)ServiceManager.Services.GetService(typeof(AnalyzeService));
                applyAllButton.Enabled = !analyzeService.IsEmptySolution;
            }

            RefreshView();
        }

        /// <summary>
        /// Restores the description checkbox and the batch buttons from persisted properties. The
        /// description layout defaults to shown, and batch actions default to not allowed.
        /// </summary>
        internal void LoadButtonStates()
        {
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            this.batchCorrectionCheckBox.Checked = service.GetProperty("ShowDescriptionLayout", true);

            // The clear, add and apply buttons are shown or hidden together, driven by the single
            // AllowBatchCorrectionAction setting.
            bool state = service.GetProperty("AllowBatchCorrectionAction", false);
            this.clearAllButton.Visible = state;
            this.addButton.Visible = state;
            this.applyAllButton.Visible = state;

            // The CanCorrect column is shown only alongside the batch buttons. If it is narrower
            // than 20 pixels, for example collapsed to 0, it is widened to 70 so it is readable.
            UltraGridColumn canCorrectColumn = DisplayLayout.Bands[0].Columns["CanCorrect"];
            canCorrectColumn.Hidden = !applyAllButton.Visible;
            if (applyAllButton.Visible)
            {
                if (canCorrectColumn.Width < 20)
                {
                    canCorrectColumn.Width = 70;
                }
            }
        }

        /// <summary>
        /// Resets the grid cursor to the default, first marshalling itself onto the UI thread when
        /// called from elsewhere.
        /// </summary>
        internal void UpdateSafely()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(UpdateSafely));
                return;
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Makes the group row for ruleFileName active, using a case-insensitive comparison of full
        /// file names.
        /// </summary>
        internal void SelectRowForFile(string ruleFileName)
        {
            // If the current active row already belongs to that file and is fully on screen, the
            // selection is left as it is.
            if (ActiveRow != null)
            {
                IRule rule = ActiveRow.ListObject as IRule;

                if (rule != null)
                {
                    string fileName = rule.GetFullFileName();

                    if (fileName != null)
                    {
                        if (fileName.Length > 0)
                        {
                            if (String.Compare(ruleFileName, fileName, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                UIElement element = ActiveRow.GetUIElement(false);
                                if (element != null)
                                {
                                    if (element.IsFullyVisible)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The walk starts at the first top-level row. A match needs a group-by row grouped by
            // the column captioned "File" and holding at least one child row.
            UltraGridRow row = GetRow(ChildRow.First);
            while (row != null)
            {
                // Each row is tested before navigation advances through FindNavigationRow, so the
                // loop ends when it returns null or a matching group is found.
                UltraGridGroupByRow group = row as UltraGridGroupByRow;
                if (group != null)
                {
                    if (group.Rows != null)
                    {
                        if (group.Rows.Count > 0)
                        {
                            if (group.Column != null)
                            {
                                if (group.Column.Header != null)
                                {
                                    if (String.Equals(group.Column.Header.Caption, "File"))
                                    {
                                        // The group's file name is taken from its first child's
                                        // rule, since every row in a File group shares it.
                                        IRule rule = group.GetChild(ChildRow.First).ListObject as IRule;
                                        if (rule != null)
                                        {
                                            string fileName = rule.GetFullFileName();

                                            if (fileName != null)
                                            {
                                                if (fileName.Length > 0)
                                                {
                                                    if (String.Compare(ruleFileName, fileName, StringComparison.OrdinalIgnoreCase) == 0)
                                                    {
                                                        // The group row itself becomes active, not the child
                                                        // row whose file matched.
                                                        ActiveRow = row;
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                row = FindNavigationRow(row);
            }
        }

        private void OnCorrectClick(object sender, EventArgs e)
        {
            CorrectionHelper.CloseDocument();
        }

        private void OnShowDescriptionCheckedChanged(object sender, EventArgs e)
        {
            IPropertyService service = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            bool showLayout = this.batchCorrectionCheckBox.Checked;
            // The value is stored as the bool's string form ("True" or "False"). The delegate in
            // analysisState, if any, is then told the new checked state.
            service.SetProperty("ShowDescriptionLayout", showLayout.ToString());

            if (analysisState != null)
            {
                analysisState.Invoke(this.batchCorrectionCheckBox.Checked);
            }
        }

        private void OnBatchCorrectClick(object sender, EventArgs e)
        {
            MarkSelectedRowsCorrectable();
        }

        private void OnApplyAllClick(object sender, EventArgs e)
        {
            ClearSelectedRowsCorrectable();
        }

        private void OnDescriptionLinkClicked(object sender, HyperlinkClickEventArgs e)
        {
            // Only a link whose HRef is "RunAnalysis", in any letter case, triggers
            // CorrectionHelper.CloseDocumentAndRelease. Other links are ignored.
            if (String.Compare(e.HRef, "RunAnalysis", StringComparison.OrdinalIgnoreCase) == 0)
            {
                CorrectionHelper.CloseDocumentAndRelease();
            }
        }

        private void OnStateChangedAsync(object sender, EventArgs e)
        {
            // BeginInvoke queues the recomputation on the UI thread and returns at once, so the
            // event source is not held up while the rows are scanned.
            IAsyncResult result = BeginInvoke(new MethodInvoker(ComputeCorrectionState));
        }

        /// <summary>
        /// Before a correction-choice cell is edited, spelling rules get their suggestions
        /// generated on demand, so the drop-down shows the full list.
        /// </summary>
        private void OnCellBeforeUpdate(object sender, CancelableCellEventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                UltraGridCell cell = e.Cell;
                if (cell != null)
                {
                    if (cell.Column != null)
                    {
                        if (String.Equals(cell.Column.Key, "SelectedCorrectionIndex"))
                        {
                            ValueList list = cell.ValueList as ValueList;
                            if (list != null)
                            {
                                if (list.ValueListItems != null)
                                {
                                    // Three items or fewer is taken here to mean that suggestions
                                    // have not yet been filled in. Larger lists are left
                                    // untouched.
                                    if (list.ValueListItems.Count <= 3)
                                    {
                                        UltraGridRow row = cell.Row;
                                        if (row != null)
                                        {
                                            IRule rule = row.ListObject as IRule;
                                            if (rule != null)
                                            {
                                                if (ContainsToken(rule.Category, "Spelling"))
                                                {
                                                    Type ruleType = rule.GetType();
                                                    if (ruleType != null)
                                                    {
                                                        // GenerateSuggestions is called by reflection as a
                                                        // public instance method with no arguments. If the
                                                        // method is missing or throws, the exception goes to
                                                        // the catch block and is logged.
                                                        ruleType.InvokeMember("GenerateSuggestions", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, rule, null);
                                                        PopulateCorrectionList(ref list, rule);

                                                        if (list != null)
                                                        {
                                                            if (list.ValueListItems != null)
                                                            {
                                                                // The cell's value list is replaced only when
                                                                // regeneration grew it past three items, so an
                                                                // unchanged short list is not reassigned.
                                                                if (list.ValueListItems.Count > 3)
                                                                {
                                                                    cell.ValueList = list;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
            finally
            {
                // The wait cursor is always reset, whether the edit preparation succeeded or was
                // logged as an error.
                Cursor.Current = Cursors.Default;
            }
        }

        private void OnCopyKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C is marked handled and runs ApplySavedFilter. Other key combinations pass
            // through unchanged.
            if (e.Control)
            {
                if (e.KeyCode == Keys.C)
                {
                    e.Handled = true;
                    ApplySavedFilter();
                }
            }
        }
    }
}
