/*
 * Event handlers for a grid of missing-documentation items in a documentation maintenance panel. A
 * search runs a command fetched from the rule service, with its scope taken from a combo box, and
 * the button states are updated afterwards. Changing the selection updates the add button's
 * caption with the selected count, then jumps the editor to the item under the mouse pointer. The
 * per-row cell button and the add button both collect DocumentationMaintenanceItem objects, pass
 * them to AddMissingDocs, and then rewrite the tab caption from the remaining row count. A second
 * combo box regroups the rows by project, by file, by both, or not at all.
 */
using Singletons;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
    internal partial class DocumentationMaintenancePanel2 : UserControl
    {
        /// <summary>
        /// Each row in a band that has an "AddButton" column gets that cell captioned "Add",
        /// disabled and made transparent. Bands without the column are skipped, and any exception
        /// during this setup is swallowed so that grid initialization goes on.
        /// </summary>
        private void OnInitializeRow(object sender, InitializeRowEventArgs e)
        {
            UltraGridRow row = e.Row;

            if (row != null)
            {
                if (row.Band.Columns.Exists("AddButton"))
                {
                    try
                    {
                        row.Cells["AddButton"].Value = "Add";
                        row.Cells["AddButton"].Activation = Activation.Disabled;
                        row.Cells["AddButton"].Appearance.BackColorAlpha = Alpha.Transparent;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The caption shows how many rows are selected. Navigation then follows the row under the
        /// mouse pointer, which is not necessarily one of the selected rows.
        /// </summary>
        private void OnAfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            if (secondaryGrid.Selected != null)
            {
                if (secondaryGrid.Selected.Rows != null)
                {
                    SetButtonText(addButton, "Add", secondaryGrid.Selected.Rows.Count);
                    OpenSelectedItemSource2(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Adds documentation for the single item in the clicked row. DoEvents lets the wait cursor
        /// and cell state repaint before the work starts. Exceptions are logged with this prefix,
        /// and the cursor is restored in finally.
        /// </summary>
        private void OnCellButtonClick(object sender, CellEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                UltraGridCell cell = e.Cell;
                cell.Activation = Activation.NoEdit;
                Application.DoEvents();

                if (cell != null)
                {
                    UltraGridRow row = cell.Row;
                    if (row != null)
                    {
                        addButton.Enabled = false;

                        List<DocumentationMaintenanceItem> items = new List<DocumentationMaintenanceItem>();
                        items.Add(row.ListObject as DocumentationMaintenanceItem);

                        // Passing null supplies no row to select afterwards, unlike the add-button
                        // path, which works out a next row.
                        AddMissingDocs(items, null);
                        // The caption count is read from the grid after AddMissingDocs returns.
                        SetTabText(tabControl.Tabs[0], "Missing Documentation", secondaryGrid.Rows.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("FindMissingDocumentationUltraGrid_ClickCellButton: ", ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Converts the screen cursor position to grid client coordinates and hit-tests the grid's
        /// UI elements. GetContext then walks up to the owning row. Points outside any row, or rows
        /// without an item, do nothing. A file with no open text view is opened first through the
        /// add-in service, and then the item's Line and Column go to OpenFileAtPosition.
        /// </summary>
        private void OpenSelectedItemSource2(object sender, EventArgs e)
        {
            Point point = Cursor.Position;
            point = secondaryGrid.PointToClient(point);

            UIElement element = secondaryGrid.DisplayLayout.UIElement.ElementFromPoint(point);
            if (element != null)
            {
                UltraGridRow row = element.GetContext(typeof(UltraGridRow)) as UltraGridRow;
                if (row != null)
                {
                    DocumentationMaintenanceItem item = row.ListObject as DocumentationMaintenanceItem;
                    if (item != null)
                    {
                        IProjectFile projectFile = item.GetProjectFile();
                        if (TextViewUtilities.GetTextView(projectFile) == null)
                        {
                            IAmbienceAddInService addInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                            addInService.OpenFileInActiveDocument(projectFile.FullName);
                        }

                        OpenFileAtPosition(projectFile.FullName, item.Line, item.Column);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the find command synchronously while the status bar shows a message and the find
        /// animation. The finally block resets the status bar and cursor even after a logged
        /// exception, and UpdateButtonStates runs in every case.
        /// </summary>
        private void ShowMissingDocumentation(object sender, EventArgs e)
        {
            IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
            statusBar.Message = "Documentation Maintenance: Missing Documentation...";
            statusBar.Animate(true, vsStatusAnimation.vsStatusAnimationFind);

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                RuleService ruleService = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
                if (ruleService != null)
                {
                    // The command is looked up by this numeric id. If the rule service or the
                    // command is missing, nothing runs.
                    int commandId = 8231;
                    FindMissingDocumentationCommand command = ruleService.FindItem((uint)commandId) as FindMissingDocumentationCommand;
                    if (command != null)
                    {
                        // The combo's selected index is cast straight to RunState, so the combo's
                        // item order must match the RunState values, with index 0 giving value 0.
                        command.Scope = (RunState)classComboEditor.SelectedIndex;
                        command.HandleCommand(IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("FindMissingDocumentationUltraGrid_Click: ", ex);
            }
            finally
            {
                statusBar.Animate(false, vsStatusAnimation.vsStatusAnimationFind);
                statusBar.Message = string.Empty;
                Cursor.Current = Cursors.Default;
            }

            UpdateButtonStates();
        }

        /// <summary>
        /// The button is disabled up front. An empty selection shows a warning and returns, leaving
        /// it disabled. Rows whose list object is not a DocumentationMaintenanceItem are skipped.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            addButton.Enabled = false;

            if (secondaryGrid.Selected == null || secondaryGrid.Selected.Rows == null || secondaryGrid.Selected.Rows.Count == 0)
            {
                GrowlMessageService messageService = (GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService));
                if (messageService != null)
                {
                    messageService.ShowWarningMessage("No line item selected.");
                }
                return;
            }

            List<DocumentationMaintenanceItem> items = new List<DocumentationMaintenanceItem>(secondaryGrid.Selected.Rows.Count);
            foreach (UltraGridRow selectedRow in secondaryGrid.Selected.Rows)
            {
                DocumentationMaintenanceItem item = selectedRow.ListObject as DocumentationMaintenanceItem;
                if (item != null)
                {
                    items.Add(item);
                }
            }

            // Picks the row to select after the add. It starts from the row after the last
            // selected one, or the row before it if that one is the final row. A selected
            // candidate falls back to the first row, and a selected first row gives null. Example:
            // with 5 rows and rows 3 and 4 selected, index 4 has no row after it, so row 3 is
            // tried. Row 3 is selected, so row 0 is used, unless row 0 is also selected, which
            // gives null.
            UltraGridRow nextRow = null;
            UltraGridRow lastSelectedRow = secondaryGrid.Selected.Rows[secondaryGrid.Selected.Rows.Count - 1];
            if (lastSelectedRow != null)
            {
                int index = lastSelectedRow.Index;
                if (secondaryGrid.Rows.Count > index + 1)
                {
                    nextRow = secondaryGrid.Rows[index + 1];
                }
                else if (index > 0)
                {
                    nextRow = secondaryGrid.Rows[index - 1];
                }

                if (nextRow != null && nextRow.Selected)
                {
                    if (secondaryGrid.Rows.Count > 0)
                    {
                        nextRow = secondaryGrid.Rows[0];
                    }
                }

                if (nextRow != null && nextRow.Selected)
                {
                    nextRow = null;
                }
            }

            AddMissingDocs(items, nextRow);
            SetTabText(tabControl.Tabs[0], "Missing Documentation", secondaryGrid.Rows.Count);
        }

        private void OnRefreshClick(object sender, EventArgs e)
        {
            // Lets pending repaint messages run before the synchronous search blocks the UI
            // thread.
            Application.DoEvents();
            ShowMissingDocumentation(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds grouping from methodComboEditor. The arguments false and true on
        /// SortedColumns.Add mean ascending and group-by. Index 0 groups by project then file, 1 by
        /// project only and 2 by file only. Index 3, or any other index, leaves the rows ungrouped.
        /// </summary>
        private void OnScopeComboChanged(object sender, EventArgs e)
        {
            UltraGridBand band = secondaryGrid.DisplayLayout.Bands[0];
            band.SortedColumns.Clear();

            switch (methodComboEditor.SelectedIndex)
            {
                case 0:
                    band.SortedColumns.Add("Project", false, true);
                    band.SortedColumns.Add("File", false, true);
                    break;
                case 1:
                    band.SortedColumns.Add("Project", false, true);
                    break;
                case 2:
                    band.SortedColumns.Add("File", false, true);
                    break;
                case 3:
                    break;
            }

            // Expands every group level recursively so that the regrouped rows stay visible.
            secondaryGrid.Rows.ExpandAll(true);
        }
    }
}
