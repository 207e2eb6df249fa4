/*
 * Binds the analysis grid to a new rules collection built from its current one, after clearing the
 * original. Pending grid edits are committed first. Window painting and grid updates stay
 * suspended during the swap. The finally block restores painting, the update state and the cursor
 * even if rebinding throws.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.Core.Services;

namespace Singletons {
    internal sealed class ResetRulesCommand : CommandStatusHandler {
        public ResetRulesCommand() {
            CommandId = 8803u;
        }
        public override OLECMDF GetStatus() {
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        public override void Execute(System.IntPtr pvaIn, System.IntPtr pvaOut) {
            CodeReviewService codeReviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
            if (codeReviewService != null) {
                UltraGrid grid = codeReviewService.GetAnalysisGrid();
                if (grid != null) {
                    Cursor.Current = Cursors.WaitCursor;
                    // UpdateData commits pending cell edits to the data source before the new
                    // collection is built from it.
                    grid.UpdateData();
                    // LockWindowUpdate stops painting of the grid's window until it is called
                    // again with IntPtr.Zero in the finally block.
                    bool locked = ComResultChecker.LockWindowUpdate(grid.Handle);
                    try {
                        ((ExportableGrid)grid).BeginUpdate();
                        RulesCollection rulesCollection = grid.DataSource as RulesCollection;
                        if (rulesCollection != null) {
                            // The new collection is built from the bound one before Clear runs on
                            // the original, and it is the new one that is bound afterwards.
                            RulesCollection allRules = new RulesCollection(rulesCollection);
                            rulesCollection.Clear();
                            // DoEvents processes pending window messages between clearing the old
                            // source and setting the new one.
                            Application.DoEvents();
                            ((ExportableGrid)grid).OnDataSourceChanged(true);
                            ((ExportableGrid)grid).SetDataSource(allRules);
                        }
                    } finally {
                        ((ExportableGrid)grid).OnDataSourceChanged(false);
                        ((ExportableGrid)grid).EndUpdate();
                        // IntPtr.Zero releases the paint lock. The OnDataSourceChanged(false) and
                        // EndUpdate calls before it pair with the calls made in the try.
                        bool unlocked = ComResultChecker.LockWindowUpdate(IntPtr.Zero);
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }
    }
}
