/*
 * Re-runs documentation for a chosen set of maintenance items, then removes those items from the
 * tertiary grid and keeps the earlier selection when that row remains. SyncWithMemberSignature
 * gets the ambience and rule services and sorts the items by line. It groups every edit under one
 * undo context unless one is already open, and passes each member to a command looked up by ID.
 * Window painting is locked and a wait cursor is shown for the whole run; the finally block
 * unlocks painting, restores the cursor and refreshes the button states. Two small helpers append
 * a count in parentheses to tab and button captions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
    internal partial class DocumentationMaintenancePanel2 : UserControl
    {
        /// <summary>
        /// Takes the items to re-document and the row to reselect afterwards, which may be null.
        /// </summary>
        private void SyncWithMemberSignature(List<DocumentationMaintenanceItem> items, UltraGridRow rowToSelect)
        {
            IAmbienceAddInService ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            DTE2 dte = ambienceService.ApplicationObject;
            // The members are documented in ascending line order, and this sorted copy is also the
            // list the later Contains check filters against.
            items = items.OrderBy(item => item.Line).ToList();
            if (items != null)
            {
                // Records whether an undo context was already open, so that this method opens and
                // closes its own only when there was none and never closes a caller's context.
                bool undoWasOpen = DTEWrapper.GetUndoContext(dte) != null ? DTEWrapper.GetUndoContext(dte).IsOpen : false;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    IntPtr mainWindowHandle = WindowWrapper.GetHWnd(dte.MainWindow);
                    bool locked = WindowHelper2.LockWindowUpdate(mainWindowHandle.ToInt32());
                    if (!undoWasOpen)
                    {
                        if (DTEWrapper.GetUndoContext(dte) != null)
                        {
                            // All edits made in the loop below fall under this single undo entry,
                            // so one Undo reverts the whole batch.
                            DTEWrapper.GetUndoContext(dte).Open("GhostDoc Action: Sync with Member Signature", false);
                        }
                    }

                    RuleService ruleService = (RuleService)ServiceManager.Services.GetService(typeof(RuleService));
                    if (ruleService != null)
                    {
                        // If the rule service or a DocumentThisCommand with this ID is missing,
                        // nothing is documented and the grid is left as it was, though the finally
                        // block still runs.
                        int commandId = 8194;
                        DocumentThisCommand documentThisCommand = ruleService.FindItem((uint)commandId) as DocumentThisCommand;
                        if (documentThisCommand != null)
                        {
                            foreach (DocumentationMaintenanceItem item in items)
                            {
                                IProjectFile projectFile = item.GetProjectFile();
                                TextViewUtilities.GetTextView(projectFile);
                                // The item's file is opened in the active document before its
                                // selection is built from that file.
                                ambienceService.OpenFileInActiveDocument(projectFile.FullName);
                                object codeElement = item.GetCodeElement();
                                CodeLanguage codeLanguage = item.GetCodeLanguage();
                                // Builds an empty region whose start and end are both the item's
                                // line and column.
                                IRegion region = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).CreateRegion(item.Line, item.Column, -1, item.Line, item.Column, -1);
                                TextSelection selection = CodeDomHelper.GetTextSelectionForRegion(projectFile, region);
                                documentThisCommand.DocumentMembers(new ProjectFileContext(projectFile), selection, new object[] { codeElement }, codeLanguage);
                            }

                            BindingList<DocumentationMaintenanceItem> currentItems = tertiaryGrid.DataSource as BindingList<DocumentationMaintenanceItem>;
                            if (currentItems != null)
                            {
                                // The capacity is the number of grid rows minus the number of
                                // synced items; for example, 10 rows with 3 synced gives 7.
                                List<DocumentationMaintenanceItem> remainingItems = new List<DocumentationMaintenanceItem>(currentItems.Count - items.Count);
                                // Rows that were not synced keep their original grid order.
                                foreach (DocumentationMaintenanceItem currentItem in currentItems)
                                {
                                    if (!items.Contains(currentItem))
                                    {
                                        remainingItems.Add(currentItem);
                                    }
                                }

                                // The bound object is captured before the data source is replaced,
                                // because the old row objects belong to the previous binding.
                                object itemToSelect = rowToSelect != null ? rowToSelect.ListObject : null;
                                BindingList<DocumentationMaintenanceItem> newDataSource = new BindingList<DocumentationMaintenanceItem>(remainingItems);
                                tertiaryGrid.DataSource = newDataSource;
                                AutoSizeGridColumns();
                                // The new row is matched by reference to the same list object. If
                                // the selected item was one of those synced, it is no longer in
                                // the list and no row is selected.
                                UltraGridRow newRowToSelect = itemToSelect != null ? tertiaryGrid.Rows.Cast<UltraGridRow>().FirstOrDefault(r => r.ListObject == itemToSelect) : null;
                                if (newDataSource.Count > 0 && newRowToSelect != null)
                                {
                                    tertiaryGrid.ActiveRow = newRowToSelect;
                                    newRowToSelect.Selected = true;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Closes only the undo context this method opened itself.
                    if (!undoWasOpen)
                    {
                        if (DTEWrapper.GetUndoContext(dte) != null)
                        {
                            DTEWrapper.GetUndoContext(dte).Close();
                        }
                    }

                    UpdateButtonStates();
                    WindowHelper2.LockWindowUpdate(0);
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Sets the tab caption, adding the count in parentheses only when it is positive. For
        /// example, "Errors" with 3 gives "Errors (3)", while 0 or a negative count gives plain
        /// "Errors". DoEvents lets pending messages run while layout is suspended, and
        /// ResumeLayout(false) resumes without forcing a layout pass.
        /// </summary>
        private void SetTabText(UltraTab tab, string text, int count)
        {
            try
            {
                tabControl.SuspendLayout();
                if (count > 0)
                {
                    tab.Text = string.Concat(text, " (", count.ToString(), ")");
                }
                else
                {
                    tab.Text = text;
                }

                Application.DoEvents();
            }
            finally
            {
                tabControl.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Works like SetTabText but for a button caption: "Run" with 2 becomes "Run (2)", and a
        /// count of 0 leaves "Run".
        /// </summary>
        private void SetButtonText(UltraButton button, string text, int count)
        {
            try
            {
                button.SuspendLayout();
                if (count > 0)
                {
                    button.Text = string.Concat(text, " (", count.ToString(), ")");
                }
                else
                {
                    button.Text = text;
                }

                Application.DoEvents();
            }
            finally
            {
                button.ResumeLayout(false);
            }
        }
    }
}
