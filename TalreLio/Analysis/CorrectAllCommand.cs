/*
 * Corrects every correctable violation in the solution-wide violation grid as one batch, behind a
 * command whose visibility and enabled state come from CommandStatus. ProcessMessage calls
 * CorrectAllViolations. That method filters the grid rows through FilterCorrectableRows and runs
 * CorrectRule on each one while a CorrectionReportForm and the status bar progress monitor show
 * progress. A finally block then restores the grid, the output view and the batch state. The
 * correctionForm field outlives each run so that ReleaseResources can close the form later.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using Constants = TalreLio.Core.Constants;
namespace Analysis
{
    /// <summary>
    /// The command derives from RuleCorrectionCommand and relies on its BeginBatch, EndBatch,
    /// SetCorrecting, CorrectRule and isCheckingOut members to do the per-rule work and batch
    /// bookkeeping.
    /// </summary>
    internal class CorrectAllCommand : RuleCorrectionCommand
    {
        /// <summary>
        /// Shown by ProcessMessage only when CorrectAllViolations returns false, that is, when no
        /// rule was counted as corrected and num4 ended above zero.
        /// </summary>
        private const string AnalysisRequiredMessage = "The solution was changed and analysis is required. Do you want to analyse the solution now?";

        /// <summary>
        /// Set to null at the start of each run and only assigned when at least one row passes the
        /// filter, so it may stay null after a run that corrected nothing.
        /// </summary>
        private CorrectionReportForm correctionForm;

        public CorrectAllCommand()
          : base()
        {
            this.windowHandleValue = 0x2222u;
        }

        /// <summary>
        /// The command is hidden unless the AllowBatchCorrectionAction property is set; a missing
        /// property counts as false. It is enabled only when all of these hold: projects are open,
        /// the solution is not empty, the grid service exists, the grid is in solution scope, and
        /// the solution has items. Every other case returns supported only, so the command is
        /// visible but disabled.
        /// </summary>
        public override OLECMDF CommandStatus()
        {
            IPropertyService propertyService =
              (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            if (!propertyService.GetProperty("AllowBatchCorrectionAction", false))
            {
                return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE;
            }
            if (this.HasOpenProjects())
            {
                AnalyzeService analyzeService =
                  (AnalyzeService)ServiceManager.Services.GetService(
                    typeof(AnalyzeService));
                if (analyzeService.IsEmptySolution)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
                ViolationViewGridService violationViewGridService =
                  (ViolationViewGridService)ServiceManager.Services.GetService(
                    typeof(ViolationViewGridService));
                if (violationViewGridService != null)
                {
                    if (!violationViewGridService.IsSolutionScope())
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                    if (violationViewGridService.SolutionHasItems)
                    {
                        return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                    }
                    return OLECMDF.OLECMDF_SUPPORTED;
                }
            }
            return OLECMDF.OLECMDF_SUPPORTED;
        }

        /// <summary>
        /// The flag set here is reset in the finally block, so the don't-show checkbox is offered
        /// only for exceptions raised during this command.
        /// </summary>
        public override void ProcessMessage
          (IntPtr inputArgs, IntPtr outputArgs)
        {
            try
            {
                UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = true;
                // A false result means the corrections produced no corrected rule while num4
                // stayed positive. The user is then asked to analyse, and a yes answer calls
                // CloseDocumentAndRelease.
                if (!this.CorrectAllViolations())
                {
                    IMessageService messageService =
                      (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                    if (messageService.AskQuestion(
                      AnalysisRequiredMessage,
                      Constants.ApplicationShortName))
                    {
                        CorrectionHelper.CloseDocumentAndRelease();
                    }
                }
            }
            catch (InsufficientMemoryException)
            {
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception goes to the handled exception service when one is
                // registered; otherwise it is dropped and the command simply ends.
                IHandledExceptionService handledExceptionService =
                  (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                if (handledExceptionService != null)
                {
                    handledExceptionService.HandledExceptionHandler(ex);
                }
            }
            finally
            {
                UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = false;
            }
        }

        /// <summary>
        /// Despite its name, this returns every non-group-by row of the solution grid, not only the
        /// selected ones, and null when the grid service is missing. Being protected internal
        /// virtual, it lets a subclass supply a different row set.
        /// </summary>
        protected internal virtual UltraGridRow[] GetSelectedRows()
        {
            ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (violationViewGridService != null)
            {
                UltraGrid ultraGrid = violationViewGridService.SolutionView();
                return ultraGrid.Rows.GetAllNonGroupByRows();
            }
            return null;
        }

        /// <summary>
        /// PromptForAnalysis returning true ends the method at once with true, before any batch,
        /// output or grid state is touched.
        /// </summary>
        private bool CorrectAllViolations()
        {
            if (CorrectionHelper.PromptForAnalysis())
            {
                return true;
            }
            this.correctionForm = null;
            // BeginBatch here is matched by EndBatch in the finally block below, and
            // SetCorrecting(true) by SetCorrecting(false) there.
            this.BeginBatch();
            ViolationViewGridService violationViewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            this.SetCorrecting(true);
            this.isCheckingOut = true;
            OutputViewService outputViewService =
              (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
            // The output view is cleared and frozen for the run; FlushOutputText at the end of the
            // finally block writes out what was collected.
            outputViewService.Clear();
            outputViewService.FreezeOutput = true;
            IAmbienceAddInService ambienceAddInService =
              (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            IPropertyService propertyService =
              (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
            // When RunUnitTesting is set, the correction-limit confirmation below is skipped so no
            // prompt can block the run.
            bool flag = propertyService.GetProperty("RunUnitTesting", false);
            if (violationViewGridService != null)
            {
                violationViewGridService.RefreshSolutionView();
                UltraGrid ultraGrid = violationViewGridService.SolutionView();
                AnalysisGridPanel gridPanel =
                  violationViewGridService.SolutionView();
                if (gridPanel != null)
                {
                    gridPanel.DisableActions();
                    int num = 0;
                    int num2 = 0;
                    int num3 = 0;
                    int num4 = 0;
                    bool flag2 = false;
                    // The show-active-only setting is captured here and restored in the finally
                    // block, after the grid has been refreshed.
                    bool showActiveOnly =
                      gridPanel.ShowActiveOnly();
                    bool flag3 = false;
                    bool flag4 = false;
                    try
                    {
                        // FilterCorrectableRows turns a null row set into an empty array. An empty
                        // array then skips the correction block but still runs the finally
                        // cleanup.
                        UltraGridRow[] array =
                          FilterCorrectableRows(this.GetSelectedRows());
                        if (array == null)
                        {
                            return true;
                        }
                        RulesCollection rulesCollection =
                          ultraGrid.DataSource as RulesCollection;
                        if (array != null)
                        {
                            if (!flag)
                            {
                                // Declining the limit sets flag4 before returning. The
                                // AfterSelectChange handler has not been removed yet at this
                                // point, so the finally block uses flag4 to avoid attaching it a
                                // second time and also skips the summary.
                                if (!CorrectionHelper.ConfirmCorrectionLimit(array, rulesCollection))
                                {
                                    flag4 = true;
                                    return true;
                                }
                            }
                            // The panel's selection handler is detached for the whole run, so
                            // selection changes made while correcting do not reach the panel. It
                            // is reattached and called once with null arguments afterwards.
                            ultraGrid.AfterSelectChange -=
                              new AfterSelectChangeEventHandler(gridPanel.OnAfterSelectChange);
                            if (ultraGrid.Parent != null &&
                                ultraGrid.Parent.Parent != null)
                            {
                                // The files panel three parents above the grid is hidden during
                                // correction; only the first two parents are checked for null
                                // before the cast.
                                AnalyzeFilesPanel analyzeFilesPanel =
                                  (AnalyzeFilesPanel)ultraGrid.Parent.Parent.Parent;
                                if (analyzeFilesPanel != null)
                                {
                                    analyzeFilesPanel.SetPanelVisible(false);
                                }
                            }
                            SolutionParserService solutionParserService =
                              (SolutionParserService)
                                ServiceManager.Services.GetService(typeof(SolutionParserService));
                            if (solutionParserService != null)
                            {
                                // The solution is parsed once before any row is corrected.
                                solutionParserService.ParseWithProfileLanguages(false, false);
                            }
                            int num5 = array.Length;
                            if (num5 > 0)
                            {
                                IStatusBarService statusBarService =
                                  (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
                                this.correctionForm = new CorrectionReportForm(
                                  Constants.ApplicationShortName,
                                  IconResources.App);
                                this.correctionForm.PrepareCorrection();
                                SessionService sessionService =
                                  (SessionService)ServiceManager.Services.GetService(typeof(SessionService));
                                // The handle three Parent levels above the session control becomes
                                // the value passed to SetWindowLong for the report form. It stays
                                // IntPtr.Zero when the session or any link in that chain is null.
                                IntPtr intPtr = IntPtr.Zero;
                                if (sessionService.GetSession() != null)
                                {
                                    if (sessionService.GetSession().Parent != null)
                                    {
                                        if (sessionService.GetSession().Parent.Parent != null)
                                        {
                                            if (sessionService.GetSession().Parent.Parent.Parent != null)
                                            {
                                                intPtr = sessionService.GetSession().Parent.Parent.Parent.Handle;
                                            }
                                        }
                                    }
                                }
                                IntPtr intPtr2 = NativeMethods.SetWindowLong(
                                  this.correctionForm.Handle,
                                  -8, intPtr);
                                IProgressMonitor progressMonitor = statusBarService.ProgressMonitor;
                                progressMonitor.BeginProgress(
                                  "Correcting violations...",
                                  num5);
                                this.correctionForm.StartCorrection(
                                  array);
                                // Rows whose ListObject is not an IRule are skipped without a
                                // progress update. The loop index i is reported as the amount
                                // worked, so with five rows the monitor goes from 0 to 4 before
                                // Done.
                                for (int i = 0; i < num5; i++)
                                {
                                    UltraGridRow ultraGridRow = array[i];
                                    IRule rule = ultraGridRow.ListObject as IRule;
                                    if (rule != null)
                                    {
                                        string fullFileName = rule.GetFullFileName();
                                        if (fullFileName != null)
                                        {
                                            progressMonitor.Worked(
                                              NativeMethods.CompactPath(
                                                "Processing \"" + fullFileName + "\"",
                                                50),
                                              i);
                                        }
                                        else
                                        {
                                            progressMonitor.Worked(i);
                                        }
                                        // DoEvents before and after each correction keeps the UI
                                        // responsive and lets a cancel click on the report form be
                                        // seen. IsCancelled is checked only after the current row
                                        // finishes, so a cancel never interrupts a row midway.
                                        Application.DoEvents();
                                        // CorrectRule updates the counters by reference: num, num2
                                        // and num3 feed the corrected, failed and skipped figures
                                        // of the summary. For example, 2, 1 and 0 print as 2
                                        // corrected, 1 failed, 0 skipped.
                                        if (this.CorrectRule(
                                          rule.SelectedCorrectionIndex,
                                          ultraGrid,
                                          ultraGridRow,
                                          rule,
                                          outputViewService,
                                          this.correctionForm,
                                          ref flag3,
                                          ref num4,
                                          ref num,
                                          ref num2,
                                          ref num3,
                                          true))
                                        {
                                            rule = null;
                                        }
                                        Application.DoEvents();
                                        if (this.correctionForm
                                          .IsCancelled)
                                        {
                                            // On cancel, flag2 suppresses the normal summary, and
                                            // an open correction is finished with true. The break
                                            // still reaches Done and FinishCorrection(false)
                                            // below.
                                            flag2 = true;
                                            if (flag3)
                                            {
                                                this.correctionForm
                                                  .FinishCorrection(true);
                                                flag3 = false;
                                            }
                                            outputViewService.AddRow(
                                              "\n  ---------------------- Done ----------------------\n\n  Correction was cancelled by user\n\n");
                                            break;
                                        }
                                    }
                                }
                                progressMonitor.Done();
                                this.correctionForm.FinishCorrection(false);
                                intPtr = System.IntPtr.Zero;
                            }
                        }
                    }
                    finally
                    {
                        this.SetCorrecting(false);
                        try
                        {
                            // Exceptions from clearing the selection are swallowed so the
                            // remaining cleanup still runs.
                            gridPanel.Selected.Rows.Clear();
                        }
                        catch (Exception)
                        {
                        }
                        InstantReviewMarkerService markerService =
                          (InstantReviewMarkerService)ServiceManager.Services.GetService(typeof(InstantReviewMarkerService));
                        if (markerService != null)
                        {
                            markerService.SubscribeDocuments();
                        }
                        // The grid is made read-only, then the solution is marked changed and the
                        // violations are reloaded before the selection handler is reattached.
                        gridPanel.SetEditable(false);
                        if (violationViewGridService != null)
                        {
                            violationViewGridService.NotifySolutionChanged();
                            violationViewGridService.RefreshViolations();
                        }
                        if (!flag4)
                        {
                            ultraGrid.AfterSelectChange +=
                              new AfterSelectChangeEventHandler(gridPanel.OnAfterSelectChange);
                            gridPanel.OnAfterSelectChange(this,
                                new AfterSelectChangeEventArgs(null));
                            gridPanel.SetShowActiveOnly(showActiveOnly);
                        }
                        if (!flag2 && !flag4)
                        {
                            // The summary is written unless nothing was corrected while num4 is
                            // positive. That case is the same one that makes the method return
                            // false, where the caller asks about analysis instead.
                            if (num != 0 || num4 <= 0)
                            {
                                outputViewService.AddRow(
                                  string.Format(
                                      CultureInfo.CurrentCulture, "\n  ---------------------- Done ----------------------\n\n  Corrected: {0} corrected, {1} failed, {2} skipped\n\n",
                                      new object[]
                     {
                  num.ToString(),
                  num2.ToString(),
                  num3.ToString()
                     }));
                                // This only runs on the summary path and only while isCheckingOut
                                // is still true after the corrections.
                                if (this.isCheckingOut)
                                {
                                    SelfHolder051.Invoke(
                                      ambienceAddInService.ApplicationObject.ActiveWindow);
                                }
                            }
                        }
                        this.EndBatch();
                        // The report form is brought to the front, or shown again where the user
                        // hid it. The field stays set so that ReleaseResources can close it later.
                        if (this.correctionForm != null && this.correctionForm.Visible)
                        {
                            InstanceHolder118.Invoke(this.correctionForm);
                        }
                        else if (this.correctionForm != null && !this.correctionForm.IsDisposed)
                        {
                            this.correctionForm.Show();
                        }
                        // Statistics are sent on every path through the finally block, including a
                        // declined or cancelled run.
                        IStatisticsService statisticsService = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));
                        if (statisticsService != null)
                        {
                            statisticsService.SendStatistics();
                        }
                        outputViewService.FlushOutputText();
                    }
                    // Evaluated only after the finally block, so this false result reaches
                    // ProcessMessage once cleanup has finished.
                    if (num == 0 && num4 > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A row is kept only if all of these hold: it is editable, its ListObject is an active
        /// IRule that can be corrected, it is not hidden, and it has at least one auto-correction
        /// option. For example, five rows with one hidden and one inactive yield three. A null
        /// input yields an empty array, never null.
        /// </summary>
        private static UltraGridRow[] FilterCorrectableRows(UltraGridRow[] rows)
        {
            ArrayList arrayList = new ArrayList();
            if (rows != null)
            {
                int num = rows.Length;
                for (int i = 0; i < num; i++)
                {
                    UltraGridRow ultraGridRow = rows[i];
                    IRule rule = ultraGridRow.ListObject as IRule;
                    if (ultraGridRow.Activation != Activation.NoEdit && rule != null)
                    {
                        if (rule.Status == ActiveStatus.Active)
                        {
                            if (rule.CanCorrect)
                            {
                                if (!ultraGridRow.Hidden)
                                {
                                    if (rule.AutoCorrectionOptions != null)
                                    {
                                        if (rule.AutoCorrectionOptions.Length > 0)
                                        {
                                            arrayList.Add(ultraGridRow);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The list is copied to a typed array so callers can index rows and read Length
            // directly.
            UltraGridRow[] array = new UltraGridRow[arrayList.Count];
            arrayList.CopyTo(0, array, 0, arrayList.Count);
            return array;
        }

        /// <summary>
        /// The report form is asked to close only while it is visible. The
        /// reference is cleared in both cases, so a second dispose does nothing.
        /// </summary>
        protected override void ReleaseResources(bool disposing)
        {
            if (disposing)
            {
                if (this.correctionForm != null)
                {
                    if (this.correctionForm.Visible)
                    {
                        this.correctionForm.RequestClose();
                    }
                    this.correctionForm = null;
                }
            }
            // The base class cleanup runs whether or not disposing is set.
            base.ReleaseResources(disposing);
        }
    }
}
