/*
 * A command that, when run, auto-corrects the code-review violations listed in the review grid,
 * one row at a time, inside a correction session that shows progress. Its enabled state comes from
 * a property flag, the solution analyzer and the results of the code review service. Execute calls
 * CorrectViolations. CorrectViolations returns false only when nothing was corrected but code
 * changed during the run, and Execute then offers to re-run analysis. The correctionSession field
 * is reset and created in CorrectViolations, cleaned up in its finally block, and closed in
 * Deactivate.
 */
namespace Singletons {
using System;
using System.Collections;
using System.Globalization;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Constants=TalreLio.Core.Constants;

internal class AnalyzeCommand: RulesCommand {
/// <summary>
/// Shown by Execute when CorrectViolations returns false; a yes answer starts analysis through
/// CorrectionHelper.ExecuteAnalyzeCommandAndRelease.
/// </summary>
private const string AnalysisRequiredMessage = @"The solution was changed and analysis is required. Do you want to analyse the solution now?";
/// <summary>
/// Passed as the index to SetWindowLongPtr so that the session window's parent becomes the main
/// window frame handle.
/// </summary>
private const int GwlHwndParent = -8;
/// <summary>
/// Holds the session of the current correction run; it stays null when the run has no rows to
/// correct, so cleanup code must check for null.
/// </summary>
private CorrectionSession correctionSession;
            
public AnalyzeCommand()
{
            CommandId = 8738;
}
[System.Runtime.CompilerServices.SpecialName]
public override Microsoft.VisualStudio.OLE.Interop.OLECMDF GetStatus() {
            IPropertyService property = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
            
            // The property defaults to false, so an unset property hides the command.
            if (!property.GetProperty("AllowBatchCorrectionAction", false)) {
              return (OLECMDF.OLECMDF_SUPPORTED|OLECMDF.OLECMDF_INVISIBLE);
            }
            
            if (IsSolutionOpen()) {
                SolutionAnalyzer antiToggle;
                antiToggle = (SolutionAnalyzer) ServiceManager.Services.GetService(typeof(SolutionAnalyzer));
                
                if (antiToggle.HasNoContent()) {
                  return OLECMDF.OLECMDF_SUPPORTED;
                }
                
                CodeReviewService rco;
                rco = (CodeReviewService) ServiceManager.Services.GetService(typeof(CodeReviewService));
                
                if (rco != null) {
                  if (!rco.HasResults()) {
                    return OLECMDF.OLECMDF_SUPPORTED;
                  }
                  if (rco.HasCorrectableSelection()) {
                   return (OLECMDF.OLECMDF_SUPPORTED|OLECMDF.OLECMDF_ENABLED);
                  }
                  else {
                   return OLECMDF.OLECMDF_SUPPORTED;
                  }
                }
  }
            return OLECMDF.OLECMDF_SUPPORTED;
}
/// <summary>
/// Neither argument is used; the exception checkbox flag is raised for the whole run and is always
/// lowered again in finally.
/// </summary>
public override void Execute(nint a, nint c) {
            try {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = true;
                if (!CorrectViolations()) {
                    IMessageService messageService = (IMessageService) ServiceManager.Services.GetService(typeof(IMessageService));
                    
                    if (messageService.AskQuestion(AnalysisRequiredMessage, Constants.ApplicationShortName)) {
                        CorrectionHelper.ExecuteAnalyzeCommandAndRelease();
                    }
                }
            }
            
            catch (InsufficientMemoryException) {
                // Memory exceptions are rethrown unchanged so that the general handler below
                // cannot swallow them.
                throw;
            }
            
            catch (OutOfMemoryException) {
                throw;
            }
            
            catch (Exception ex) {
                // Any other exception goes to the handled-exception service when one is
                // registered; otherwise it is dropped silently.
                IHandledExceptionService handledExceptionService =
                                    (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                
                if (handledExceptionService != null) {
                    handledExceptionService.HandledExceptionHandler(ex);
                }
            } finally {
              TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = false;
            }
}
/// <summary>
/// Returns every non-group-by row of the review grid, whatever its selection state, or null when no
/// review service is registered.
/// </summary>
protected internal virtual Infragistics.Win.UltraWinGrid.UltraGridRow[] GetSelectedRows() {
            CodeReviewService projectTree = (CodeReviewService) ServiceManager.Services.GetService(typeof(CodeReviewService));
            
 if (projectTree != null) {
              Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid = projectTree.GetGrid();
              return ultraGrid.Rows.GetAllNonGroupByRows();
            }
            
            return null;
}
             
/// <summary>
/// Returns true right away when CorrectionHelper.RequireAnalysis() is true, which sets no state.
/// Otherwise it returns false only when no row was corrected and codeWasChangedWhileProcessing is
/// above zero.
/// </summary>
private bool CorrectViolations() {
            if (CorrectionHelper.RequireAnalysis()) {
                return true;
            }
            correctionSession = null;
            BeginProgress();
            CodeReviewService projectTree = (CodeReviewService) ServiceManager.Services.GetService(typeof(CodeReviewService));
            IsCorrecting = true;
            
            checkoutPending = true;
            
            OutputViewService outputView = (OutputViewService) ServiceManager.Services.GetService(typeof(OutputViewService));
             // Output is cleared and frozen for the run; FlushOutputText in the finally block
             // writes it out.
             outputView.Clear();
             outputView.FreezeOutput = true;
            
            IAmbienceAddInService ambienceService = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            IPropertyService propertyService = (IPropertyService) ServiceManager.Services.GetService(typeof(IPropertyService));
            // When RunUnitTesting is set, the confirmation prompt is skipped and the corrections
            // run without asking.
            bool runUnitTesting = propertyService.GetProperty("RunUnitTesting", false);
            if (projectTree != null) {
                // Grid updates stay suspended during the run; the finally block resumes them and
                // refreshes the view.
                projectTree.SuspendUpdates();
              Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid = projectTree.GetGrid();
                
                AnalysisRequiredPanel treeFilterManager = projectTree.GetPanel();
                if (treeFilterManager != null) {
                  treeFilterManager.BeginCorrection();
                  int correctedCount = 0;
    int failedToCorrectCount = 0;
    int skippedCount = 0;
    int codeWasChangedWhileProcessing = 0;
    bool wasCancelled = false;
    bool updateActions = treeFilterManager.GetActionsEnabled();
    bool success_2 = false;
    bool reloadManuallyFixedCode = false;
    
                    try {
                    // FilterCorrectableRows returns an array, possibly empty, so an empty
                    // selection continues with rowLength 0 and creates no session.
                    Infragistics.Win.UltraWinGrid.UltraGridRow[] rows = FilterCorrectableRows(GetSelectedRows());
                    if (rows == null) {
                      return true;
                    }
    
                    RulesCollection rulesCollection = ultraGrid.DataSource as RulesCollection;
    if (rows != null) {
      if (!runUnitTesting) {
        // A declined confirmation sets success_2, so the finally block does not reattach the
        // selection handler, because it has not been detached yet, and prints no summary.
        if (!CorrectionHelper.ConfirmCorrections(rows, rulesCollection)) {
          success_2 = true;
          return true;
        }
      }
                      // The selection handler is detached so that row changes during correction do
                      // not fire it; the finally block reattaches it unless success_2 is set.
                      ultraGrid.AfterSelectChange -= new AfterSelectChangeEventHandler(treeFilterManager.OnAfterSelectChange);
    if (ultraGrid.ActiveCell != null) {
      if (ultraGrid.ActiveCell.Row != null) {
        AnalysisTabView overlay = (AnalysisTabView) ultraGrid.ActiveCell.Row.ListObject;
        if (overlay != null) {
          overlay.SetCollapsed(false);
        }
      }
    }
      ICompilationUnitService compilationUnitService;
      compilationUnitService = (ICompilationUnitService) ServiceManager.Services.GetService(typeof(ICompilationUnitService));
      if (compilationUnitService!=null) {
        // Parsing is switched off with both flags false before any correction runs.
        compilationUnitService.SetParsingEnabled(false, false);
      }
    int rowLength = rows.Length;
    if (rowLength > 0) {
      IStatusBarService statusBar = (IStatusBarService) ServiceManager.Services.GetService(typeof(IStatusBarService));
      // The session is created only when there is at least one row; with zero rows
      // correctionSession stays null and its cleanup is skipped.
      correctionSession = new CorrectionSession(Constants.ApplicationShortName, MarkerImages.App);
      correctionSession.Prepare();
      ResourceService textEditor;
      textEditor = (ResourceService) ServiceManager.Services.GetService(typeof(ResourceService));
      // The handle stays zero if any link in the resource, shell, main window and frame chain is
      // null, and that zero is then passed as the parent.
      nint viewPointer = System.IntPtr.Zero;
      if (textEditor.Resource() != null) {
        if (textEditor.Resource().Shell != null) {
          if (textEditor.Resource().Shell.MainWindow != null) {
            if (textEditor.Resource().Shell.MainWindow.Frame != null) {
              viewPointer = textEditor.Resource().Shell.MainWindow.Frame.Handle;
            }
          }
        }
      }
      nint docData = ComResultChecker.SetWindowLongPtr(correctionSession.Handle, GwlHwndParent, viewPointer);
      IProgressMonitor activeStatusBar = statusBar.ProgressMonitor;
                      
      // The progress total equals the row count; each row reports its zero-based index before it
      // is corrected, so the tenth row reports 9.
      activeStatusBar.BeginProgress(@"Correcting violations...", rowLength);
      correctionSession.Prepare(rows);
      for (int i = 0; i < rowLength; ++i) {
        Infragistics.Win.UltraWinGrid.UltraGridRow row = rows[i];
        IRule rule = row.ListObject as IRule;
        if (rule != null) {
          string ruleFileName = rule.GetFullFileName();
          if (ruleFileName != null) {
            // The status text is truncated to 50 characters, which keeps long file paths short.
            activeStatusBar.Worked(ComResultChecker.Truncate(@"Processing """+ruleFileName+@"""", 50), i);
          }
          else {
            activeStatusBar.Worked(i);
          }
          // Pumping messages before and after each correction keeps the UI responsive and lets a
          // cancel request register before IsCancelled is checked.
          System.Windows.Forms.Application.DoEvents();
          // TryCorrectRule updates the counters and the reload flag by reference, so the totals
          // build up across all rows.
          if (TryCorrectRule(rule.SelectedCorrectionIndex, ultraGrid, row, rule, outputView, correctionSession, ref reloadManuallyFixedCode, ref codeWasChangedWhileProcessing, ref correctedCount, ref failedToCorrectCount, ref skippedCount, true)) {
            rule = null;
          }
          System.Windows.Forms.Application.DoEvents();
          
          // On cancel, pending manual fixes are first completed with true, then the loop breaks;
          // Done and Complete(false) below still run.
          if (correctionSession.IsCancelled()) {
            // Cancelled
            wasCancelled = true;
            
            // Reload cancelled changes
            if (reloadManuallyFixedCode) {
              correctionSession.Complete(true);
              reloadManuallyFixedCode = false;
            }
            
            outputView.AddRow("\n  ---------------------- Done ----------------------\n\n  Correction was cancelled by user\n\n");
            break;
          }
        }
      }
      activeStatusBar.Done();
      correctionSession.Complete(false);
      viewPointer = System.IntPtr.Zero;
    }      
                    }
                    
                    }
                    finally {
                      // This block runs on every exit, including the early returns for no rows and
                      // a declined confirmation.
                      IsCorrecting = false;
                      
                      // A failure while updating the counters is ignored so that the remaining
                      // cleanup still runs.
                      try {
                        treeFilterManager.Summary.Counters.Update();
                      }
                      catch (System.Exception) {
                      }
                      
                      DocumentMarkerService clrHandler = (DocumentMarkerService) ServiceManager.Services.GetService(typeof(DocumentMarkerService));
                      if (clrHandler != null) {
                        clrHandler.SubscribeDocuments();
                      }
                      
                      treeFilterManager.SetBusy(false);
                      
                      if (projectTree != null) {
                        projectTree.ResumeUpdates();
                        projectTree.RefreshView();
                      }
                      
                      if (!success_2) {
                        ultraGrid.AfterSelectChange += new AfterSelectChangeEventHandler(treeFilterManager.OnAfterSelectChange);
                        treeFilterManager.OnAfterSelectChange(this, new AfterSelectChangeEventArgs(null));
                        // Restores the action-enabled state read before the run began.
                        treeFilterManager.SetActionsEnabled(updateActions);
                      }
                      
                      if (!wasCancelled) {
                        if (!success_2) {
                          // Example: 3 corrected, 1 failed and 0 skipped prints "Corrected: 3
                          // corrected, 1 failed, 0 skipped". With 0 corrected and 2 code changes,
                          // nothing is printed and the method returns false.
                          if (correctedCount != 0 || codeWasChangedWhileProcessing <= 0) {
                            outputView.AddRow(string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                              "\n  ---------------------- Done ----------------------\n\n  Corrected: {0} corrected, {1} failed, {2} skipped\n\n",
                              correctedCount.ToString(), failedToCorrectCount.ToString(), skippedCount.ToString()));
                            // The main window is activated only while checkoutPending is still
                            // true, having been set true at the start of the run.
                            if (checkoutPending) {
                              ambienceService.ApplicationObject.MainWindow.Activate();
                            }
                          }
                        }
                      }
                      
                      EndProgress();
                      
                      // A loaded session is unloaded; otherwise it is released only when it cannot
                      // be closed.
                      if (correctionSession != null) {
                        if (correctionSession.Loaded) {
                          correctionSession.Unload();
                        }
                        else if (!correctionSession.CanClose && !correctionSession.Loaded) {
                          correctionSession.Release();
                        }
                      }
                      
                      
                      // Statistics are sent after every run that reaches this block, including
                      // cancelled and declined runs.
                      IStatisticsService statistics = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));
                      if (statistics != null) {
                        statistics.SendStatistics();
                      }
                      
                      outputView.FlushOutputText();
                    }
                    
                    if (correctedCount==0 && codeWasChangedWhileProcessing>0) {
                      return false;
                    }
                }
            }
            return true;
}         
      
/// <summary>
/// A row is kept only when it is editable, its list object is an active, correctable rule, it is
/// not filtered out, and the rule has at least one auto-correction option. A null input gives an
/// empty array.
/// </summary>
private static Infragistics.Win.UltraWinGrid.UltraGridRow[] FilterCorrectableRows(Infragistics.Win.UltraWinGrid.UltraGridRow[] rows) {
    System.Collections.ArrayList updateRows = new ArrayList();
    if (rows != null) {
      for (int i = 0, rowsLength = rows.Length; i < rowsLength; ++i) {
        Infragistics.Win.UltraWinGrid.UltraGridRow row = rows[i];
        IRule rule = row.ListObject as IRule;
        if (row.Activation!=Activation.NoEdit && rule!=null) {
          if (rule.Status == ActiveStatus.Active) {
            if (rule.CanCorrect) {
              if (!row.IsFilteredOut) {
                if (rule.AutoCorrectionOptions!=null) {
                  if (rule.AutoCorrectionOptions.Length>0) {
                    int r = updateRows.Add(row);
                  }
                }
              }
            }
          }
        }
      }
    }
    // The kept rows are copied from the untyped list into a typed array, in their original order.
    Infragistics.Win.UltraWinGrid.UltraGridRow[] result = new Infragistics.Win.UltraWinGrid.UltraGridRow[updateRows.Count];   
    
 updateRows.CopyTo(0, result, 0, updateRows.Count);
    return result;
  }
       
/// <summary>
/// Returns true only when validation succeeds. A FileNotFoundException shows the license dialog,
/// owned by GetOwnerWindow and always disposed, and returns false; any other exception goes to the
/// handled-exception service and also returns false.
/// </summary>
private bool CheckLicense() {
            try {
                LicenseValidator.Validate();
                return true;
            }
            
            catch (System.IO.FileNotFoundException) {
                LicenseDialog dialog = new LicenseDialog();
                try {
                    System.Windows.Forms.DialogResult result = dialog.ShowDialog(GetOwnerWindow());
                }
                
                finally {
                    if (dialog != null) {
                        dialog.Dispose();
                    }
                }
                
                return false;
            }
            
            catch (Exception ex) {
                IHandledExceptionService handledExceptionService =
                                    (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                
                handledExceptionService.HandledExceptionHandler(ex);
            }
            
            return false;
}
/// <summary>
/// When disposing, a loaded session is closed and the field is cleared before the base deactivation
/// runs.
/// </summary>
protected override void Deactivate(bool dispose) {
            if (dispose) {
              if (correctionSession != null) {
                if (correctionSession.Loaded) {
                  correctionSession.Close();
                }
                correctionSession = null;
              }
            }
            base.Deactivate(dispose);
}
}
}
