/*
 * Answers queries about the violations grid's state and applies a few UI changes to it.
 * Visibility-change subscribers live in one multicast delegate field, which is updated with
 * compare-and-swap loops so that adds and removes from different threads don't overwrite each
 * other. The row queries walk a group-by row's children and test each data row with
 * IsCorrectableRow or IsFixableRow, which read the bound IRule and the row's
 * "SelectedCorrectionIndex" value list. The button queries report control visibility, which
 * DisableActions changes, and a right-click calls HandleMouseSelection before showing the shell
 * context menu.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using System.Windows.Forms;

namespace Analysis
{
    internal sealed partial class AnalysisGridPanel : RuleGridBase
    {
        /// <summary>
        /// Adds a subscriber without a lock: it builds the combined delegate from a snapshot and
        /// stores it only if the field still holds that snapshot, retrying otherwise. When the
        /// field is null, Delegate.Combine returns the handler alone.
        /// </summary>
        public void AddChangeHandler(VisibilityChangedHandler handler)
        {
            VisibilityChangedHandler current = this.analysisState;
            VisibilityChangedHandler previous;
            do
            {
                previous = current;
                VisibilityChangedHandler combined =
                    (VisibilityChangedHandler)Delegate.Combine(previous, handler);
                // CompareExchange returns the value that was in the field. If another thread
                // changed the field after the snapshot, that value differs from previous, and the
                // loop recombines from the newer list so neither change is lost.
                current =
                    Interlocked.CompareExchange(
                    ref this.analysisState,
                    combined,
                    previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Mirrors AddChangeHandler with Delegate.Remove. Removing a handler that is not in the
        /// list leaves the delegate unchanged, and removing the last one leaves null.
        /// </summary>
        public void RemoveChangeHandler(VisibilityChangedHandler handler)
        {
            VisibilityChangedHandler current = this.analysisState;
            VisibilityChangedHandler previous;
            do
            {
                previous = current;
                VisibilityChangedHandler remaining =
                    (VisibilityChangedHandler)Delegate.Remove(previous, handler);
                current =
                    Interlocked.CompareExchange(
                    ref this.analysisState,
                    remaining,
                    previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Reports the IsRefreshing flag, which DisableActions sets to true.
        /// </summary>
        public bool IsEditable()
        {
            return this.IsRefreshing;
        }

        public void SetEditable(bool value)
        {
            this.IsRefreshing = value;
        }

        public bool ShowActiveOnly()
        {
            return this.batchCorrectionCheckBox.Checked;
        }

        public void SetShowActiveOnly(bool value)
        {
            this.batchCorrectionCheckBox.Checked = value;
        }

        public override string GetCaption()
        {
            return "ActiveViolationsGridLayout";
        }

        public override string GetDescription()
        {
            return "ViolationsReport";
        }

        /// <summary>
        /// True whenever the layout's group-by box is shown. The state of the rows is not
        /// consulted.
        /// </summary>
        public bool IsAllRowsUnchecked()
        {
            return !this.DisplayLayout.GroupByBox.Hidden;
        }

        public bool IsCorrectAllEnabled()
        {
            return this.applyAllButton.Visible;
        }

        public bool IsCollapseAllEnabled()
        {
            return this.addButton.Visible;
        }

        public bool IsClearAllEnabled()
        {
            return this.clearAllButton.Visible;
        }

        /// <summary>
        /// Scans the direct children of a group row. A nested group counts only if one of its own
        /// immediate children passes IsCorrectableRow, because HasCorrectableChildRow looks just
        /// one level down. The scan stops at the first match.
        /// </summary>
        public bool HasCorrectableRowInGroup(
            UltraGridGroupByRow groupRow)
        {
            for (
                UltraGridRow row = groupRow.GetChild(ChildRow.First);
                row != null;
                row = row.GetSibling(SiblingRow.Next))
            {
                UltraGridGroupByRow childGroup = row as UltraGridGroupByRow;
                if (childGroup != null)
                {
                    if (this.HasCorrectableChildRow(childGroup))
                    {
                        return true;
                    }
                }
                else if (this.IsCorrectableRow(row))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Null or empty selections give false. Otherwise the result is true as soon as one
        /// selected row passes IsCorrectableRow.
        /// </summary>
        public bool HasCorrectableSelection(
            SelectedRowsCollection rows)
        {
            if (rows != null)
            {
                for (int count = rows.Count, index = 0; index < count; index++)
                {
                    UltraGridRow row = rows[index];
                    if (this.IsCorrectableRow(row))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        public bool HasCorrectableChildRow(
            UltraGridGroupByRow groupRow)
        {
            for (
                UltraGridRow row = groupRow.GetChild(ChildRow.First);
                row != null;
                row = row.GetSibling(SiblingRow.Next))
            {
                if (this.IsCorrectableRow(row))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A row qualifies only when all of these hold: it is editable (not NoEdit), not selected,
        /// and bound to an active rule whose CanCorrect is false. The rule must also not be marked
        /// SkipOnCheckAll, and the correction list must have at least one item whose first entry is
        /// not the placeholder text.
        /// </summary>
        private bool IsCorrectableRow(
            UltraGridRow row)
        {
            IRule rule = row.ListObject as IRule;
            bool canCorrect = false;
            int correctionCount = 0;
            ActiveStatus status = ActiveStatus.Inactive;
            Activation activation = row.Activation;
            string firstCorrection = string.Empty;
            // With no IRule bound, status stays Inactive. The status test below then fails before
            // rule.SkipOnCheckAll is read, so a null rule is never dereferenced.
            if (rule != null)
            {
                canCorrect = rule.CanCorrect;
                if (row.Cells.Exists("SelectedCorrectionIndex"))
                {
                    ValueList corrections =
                        row.Cells["SelectedCorrectionIndex"].ValueList as
                        ValueList;
                    if (corrections != null)
                    {
                        if (corrections.ValueListItems != null)
                        {
                            correctionCount = corrections.ValueListItems.Count;
                            if (correctionCount > 0)
                            {
                                // Only the first entry is kept, because the placeholder test below
                                // compares this single display text.
                                firstCorrection = corrections.ValueListItems[0].DisplayText;
                            }
                        }
                    }
                }
                status = rule.Status;
            }
            if (activation != Activation.NoEdit)
            {
                if (!row.Selected)
                {
                    if (status == ActiveStatus.Active)
                    {
                        if (!canCorrect)
                        {
                            if (correctionCount > 0)
                            {
                                if (!rule.SkipOnCheckAll)
                                {
                                    // The comparison is ordinal and case-sensitive, so the filter
                                    // matches only the exact text "see description...".
                                    if (!string.Equals(firstCorrection, "see description..."))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Has the same shape as HasCorrectableRowInGroup, but tests rows with IsFixableRow. Nested
        /// groups are again checked only one level deep.
        /// </summary>
        public bool HasFixableRowInGroup(
            UltraGridGroupByRow groupRow)
        {
            for (
                UltraGridRow row = groupRow.GetChild(ChildRow.First);
                row != null;
                row = row.GetSibling(SiblingRow.Next))
            {
                UltraGridGroupByRow childGroup = row as UltraGridGroupByRow;
                if (childGroup != null)
                {
                    if (this.HasFixableChildRow(childGroup))
                    {
                        return true;
                    }
                }
                else if (this.IsFixableRow(row))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasFixableChildRow(
            UltraGridGroupByRow groupRow)
        {
            for (
                UltraGridRow row = groupRow.GetChild(ChildRow.First);
                row != null;
                row = row.GetSibling(SiblingRow.Next))
            {
                if (this.IsFixableRow(row))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasFixableSelection(
            SelectedRowsCollection rows)
        {
            if (rows != null)
            {
                for (int count = rows.Count, index = 0; index < count; index++)
                {
                    UltraGridRow row = rows[index];
                    if (this.IsFixableRow(row))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same gating as IsCorrectableRow (editable, unselected, active rule), but here the rule
        /// must have CanCorrect true. Any non-empty correction list qualifies, with no placeholder
        /// or SkipOnCheckAll test.
        /// </summary>
        private bool IsFixableRow(
            UltraGridRow row)
        {
            IRule rule = row.ListObject as IRule;
            bool canCorrect = false;
            int correctionCount = 0;
            ActiveStatus status = ActiveStatus.Inactive;
            Activation activation = row.Activation;
            if (rule != null)
            {
                canCorrect = rule.CanCorrect;
                if (row.Cells.Exists("SelectedCorrectionIndex"))
                {
                    ValueList corrections =
                        row.Cells["SelectedCorrectionIndex"].ValueList as
                        ValueList;
                    if (corrections != null)
                    {
                        if (corrections.ValueListItems != null)
                        {
                            correctionCount = corrections.ValueListItems.Count;
                        }
                    }
                }
                status = rule.Status;
            }
            if (activation != Activation.NoEdit)
            {
                if (!row.Selected)
                {
                    if (status == ActiveStatus.Active)
                    {
                        if (canCorrect)
                        {
                            if (correctionCount > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// If the analyze service reports an empty solution, the method returns false before
        /// looking at any rows. Otherwise the walk matches HasFixableRowInGroup.
        /// </summary>
        public bool HasFixableRowInGroupWhenEnabled(
            UltraGridGroupByRow groupRow)
        {
            AnalyzeService analyzeService =
                (AnalyzeService)
                ServiceManager.Services.GetService(
                typeof(AnalyzeService));
            if (analyzeService.IsEmptySolution)
            {
                return false;
            }
            for (
                UltraGridRow row = groupRow.GetChild(ChildRow.First);
                row != null;
                row = row.GetSibling(SiblingRow.Next))
            {
                UltraGridGroupByRow childGroup = row as UltraGridGroupByRow;
                if (childGroup != null)
                {
                    if (this.HasFixableChildRowWhenEnabled(childGroup))
                    {
                        return true;
                    }
                }
                else if (this.IsFixableRow(row))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasFixableChildRowWhenEnabled(
            UltraGridGroupByRow groupRow)
        {
            // The rows are checked first. The service is queried only when a fixable row exists,
            // and an empty solution then turns the result back to false.
            bool result = this.HasFixableChildRow(groupRow);
            if (result)
            {
                AnalyzeService analyzeService =
                    (AnalyzeService)
                    ServiceManager.Services.GetService(
                    typeof(AnalyzeService));
                result = !analyzeService.IsEmptySolution;
            }
            return result;
        }

        /// <summary>
        /// Calls from a worker thread re-enter this method on the UI thread through Invoke and
        /// return once it has run. A null text leaves the label's content as it is and only sets
        /// its visibility.
        /// </summary>
        internal void UpdateSummary(string text, bool visible)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(
                    new StatusTextHandler(
                    this.UpdateSummary),
                    text,
                    visible);
                return;
            }
            if (text != null)
            {
                IThemeService themeService =
                    (IThemeService)
                    ServiceManager.Services.GetService(
                    typeof(IThemeService));
                if (themeService != null)
                {
                    // The theme colour is written as #RRGGBB in upper-case hex. For example,
                    // R=255, G=128, B=0 becomes "#FF8000", which goes in placeholder {1}; the
                    // message fills {0}.
                    Color foreColor = themeService.GetPlainTextForeColor();
                    this.messageLabel.Html =
                        string.Format(
                        CultureInfo.InvariantCulture,
                        "<html><body><font color='{1}' face='tahoma' size='3'><b>{0}</b></font></body></html>",
                        new object[]
                            {
                                text,
                                "#" + foreColor.R.ToString("X2") + foreColor.G.ToString("X2") +
                                foreColor.B.ToString("X2")
                            });
                    this.messageLabel.Refresh();
                }
                else
                {
                    // With no theme service, the text is drawn in black and the label is not
                    // explicitly refreshed.
                    this.messageLabel.Html =
                        string.Format(
                        CultureInfo.InvariantCulture,
                        "<html><body><font color='black' face='tahoma' size='3'><b>{0}</b></font></body></html>",
                        new object[1]
                            {
                                text
                            });
                }
            }
            this.messageLabel.Visible = visible;
            // Pumps pending window messages so the label repaints even when the caller is busy on
            // the UI thread.
            Application.DoEvents();
        }

        /// <summary>
        /// Zeroes blinkStep, clears isActive and records the group-by box's current back colour as
        /// highlightColor, all before the debounce timer is enabled.
        /// </summary>
        public void ResetState()
        {
            this.blinkStep = 0;
            this.isActive = false;
            this.highlightColor = this.DisplayLayout.GroupByBox.Appearance.BackColor;
            this.debounceTimer.Enabled = true;
        }

        /// <summary>
        /// Hides the correct-all, add and clear-all buttons and the category editor, then sets
        /// IsRefreshing. This makes IsCorrectAllEnabled, IsCollapseAllEnabled and IsClearAllEnabled
        /// report false afterwards.
        /// </summary>
        public void DisableActions()
        {
            this.applyAllButton.Visible = false;
            this.addButton.Visible = false;
            this.clearAllButton.Visible = false;
            this.categoryEditor.Visible = false;
            this.IsRefreshing = true;
        }

        /// <summary>
        /// The severity filter DisableActions hides; the analysis window shows it again when the
        /// violations tab is selected.
        /// </summary>
        internal System.Windows.Forms.Control BottomLeftPanel
        {
            get { return this.categoryEditor; }
        }

        /// <summary>
        /// Gets the shell's UI service through the package service and passes the screen cursor
        /// position as a one-element POINTS array. Each coordinate is cast to short.
        /// </summary>
        protected override void OnRightButtonReleased()
        {
            PackageService packageService = (PackageService)ServiceManager.Services.GetService(typeof(PackageService));
            IVsUIShell service = (IVsUIShell)packageService.GetService(typeof(IVsUIShell));
            Point mousePosition = MousePosition;
            POINTS[] ppt = new POINTS[] { new POINTS { x = (short)mousePosition.X, y = (short)mousePosition.Y } };
            // Runs before the menu appears, so the grid's selection is updated first.
            this.HandleMouseSelection(1);
            Guid menuGroup = VersionInfo.ComponentIds.ComGuidPackage;
            // The menu is looked up in the package's command group, and the package's service
            // provider is passed as the command target that handles its commands.
            service.ShowContextMenu(0, ref menuGroup, 0x103, ppt, (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)packageService.ServiceProvider);
        }
    }
}
