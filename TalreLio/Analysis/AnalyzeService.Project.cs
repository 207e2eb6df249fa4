/*
 * Runs a full rule analysis of one project in the IDE and resets the analysis state shared across
 * the service. AnalyzeProject3 refuses re-entry through the isAnalyzing flag and prepares the
 * progress form and grid view. It then parses the solution and analyzes the environment, the
 * project's namespaces and then the project itself, accumulating results in the shared violations
 * collection and violationCount. Nested finally blocks then run the after-analysis hooks, fill the
 * violation view, report a summary and reset the flags, so these steps run even after a cancel or
 * exception. The showDetailsAsTaskList flag switches between an interactive mode and a task-list
 * mode. Interactive mode drives the progress form, progress monitor and error list. Task-list mode
 * skips them and applies the exclusion filters to the returned collection.
 */
using System;
using System.Globalization;
using System.Runtime;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis {
    
    /// <summary>
    /// Provides functions for analyzing projects
    /// </summary>
    internal sealed partial class AnalyzeService : AbstractService, IAnalyzeService {

        #region Analyze Project

        /// <summary>
        /// Analyzes the specified project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>The rules violation data.</returns>
        public RulesCollection AnalyzeProject3(IProject project, bool showDetailsAsTaskList, AnalysisOptions filteredData) {
            analysisDuration = 0;
            // The timer starts before the early returns, but its elapsed time is stored in
            // analysisDuration only in the finally block after analysis.
            PerformanceTimer analyzeTimer = new PerformanceTimer();
            analyzeTimer.StartTime();

            // A call made while another analysis is running returns null at once, so callers must
            // accept null as "nothing analyzed".
            if (isAnalyzing) {
                return null;
            }

            // Only task-list mode checks the exclusion list, and a project found there yields
            // null. filteredData itself must be non-null, since its members are read here and
            // again before analysis.
            if (showDetailsAsTaskList) {
                if (filteredData.ExcludeProjects != null) {
                    if (ContainsProject(project, filteredData.ExcludeProjects)) {
                        return null;
                    }
                }
            }


            // Only interactive mode clears the error list here; task-list mode keeps existing
            // entries.
            if (!showDetailsAsTaskList) {
                // clear out the error list
                ClearErrorList2();
            }

            #region Make sure the project is in the loaded state

            if (!showDetailsAsTaskList) {

                // A project still in the deferred (not yet loaded) state is loaded before
                // analysis, but only in interactive mode.
                if (project.IsInDeferredState) {
                    UnhandledExceptionManager.LogHandler("AnalyzeProject->EnsureProjectIsLoadedHelper");
                    LSLUtility.EnsureProjectIsLoadedHelper(project);
                }

            }

            #endregion

            ShowMemoryPrompt = false;
            // From here on isAnalyzing must be cleared by the catch below or the outer finally
            // block, which is why the early returns above come before this line.
            isAnalyzing = true;
            reportLoaded = false;
            AnalyzeFilesPanel taskHelper = null;
            ViolationViewGridService viewGridService = null;
            // Until the outer try below is entered, no finally resets isAnalyzing. So this block
            // clears the flag itself, releases the progress form and rethrows on any failure.
            try {

            // The instant-review worker pool is shut down and pending window messages are pumped
            // before the analysis state is prepared.
            InstantReviewWorkersPool.Instance.Shutdown();
            Application.DoEvents();
            PrepareAnalysis(showDetailsAsTaskList);

            viewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            IHandledExceptionService exceptionService;

            if (ShouldShowViolations()) {
                #region Find the Analyze Files Panel
                if (viewGridService != null) {
                    try {
                        // The panel is reached by walking three parents up from the solution view
                        // control. If the chain ends in another control type, the cast gives null
                        // and every panel step is skipped. Exceptions thrown while walking are
                        // logged, not rethrown.
                        taskHelper = viewGridService.SolutionView().Parent.Parent.Parent as AnalyzeFilesPanel;

                    } catch (Exception ex) {
                        exceptionService = ServiceManager.Services.GetService(typeof(IHandledExceptionService)) as IHandledExceptionService;
                        if (exceptionService != null) {
                            exceptionService.LogExceptionHandler(ex);
                        }
                    }
                }
                if (!showDetailsAsTaskList && (taskHelper != null)) {
                    // The tab layout is refreshed only for these four grid scopes. The progress
                    // form below is shown in any scope.
                    if (viewGridService.CurrentScope() == ViolationViewGridService.ViewScope.Rules || viewGridService.CurrentScope() == ViolationViewGridService.ViewScope.ExcludedRules || viewGridService.CurrentScope() == ViolationViewGridService.ViewScope.Files || viewGridService.CurrentScope() == ViolationViewGridService.ViewScope.Projects) {
                        taskHelper.RefreshTabLayout();
                    }
                    taskHelper.ShowProgressForm();
                }
                #endregion
            }

            ResetRules();
            } catch {
                isAnalyzing = false;
                if (!showDetailsAsTaskList && (taskHelper != null)) {
                    taskHelper.ReleaseProgressForm(true);
                }
                throw;
            }

            // This outer try/finally ensures statistics are sent, violationCount and isAnalyzing
            // are cleared and ReleaseAnalysis runs, whatever happens inside.
            try {
                UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = true;

                // Passing showDetailsAsTaskList as the second argument keeps the error list in
                // task-list mode. The first argument makes ResetState reload the grid's solution
                // rules.
                ResetState(true, showDetailsAsTaskList);

                // Assigned after ResetState, because ResetState sets solution to null.
                solution = project.Solution;

                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                propertyService.SetProperty("PlaceMessagesToOutputWindow", true.ToString());

                // If LogDetails is empty, "basic" is stored, but the local value stays empty, so
                // LogUnhandledExceptions is false on this run. The check ignores case: "Advanced"
                // becomes "advanced" and turns logging on, while null leaves it off.
                string propertyResult = propertyService.GetProperty("LogDetails", String.Empty);

                if (propertyResult == String.Empty) {
                    propertyService.SetProperty("LogDetails", "basic");
                }

                if (propertyResult != null) {
                    if (propertyResult.Length > 0) {
                        propertyResult = propertyResult.ToLower();
                    }
                }

                LogUnhandledExceptions = (propertyResult == "advanced");

                // This inner try treats a WarningException as a user cancel. Its finally builds
                // the report in every case.
                try {
                    if (!showDetailsAsTaskList) {
                        // In task-list mode progressMonitor stays null from ResetState, so every
                        // progress call below is skipped.
                        progressMonitor = statusBarService.ProgressMonitor;
                    }

                    #region Clear Violations
                    if (!showDetailsAsTaskList) {
                        if (ShouldShowViolations()) {
                            viewGridService.RefreshSolutionView();
                            SessionService sessionService = (SessionService)ServiceManager.Services.GetService(typeof(SessionService));
                            if (sessionService.GetSession() != null) {
                                sessionService.GetSession().SetRule(null);
                            }
                        }

                    }
                    #endregion

                    // With no solution, all analysis is skipped, but both finally blocks still run
                    // and the (cleared) violations collection is returned.
                    if (solution != null) {
                        if (outputView != null && !showDetailsAsTaskList) {
                            outputView.Clear();
                        }

                        SolutionParserService solutionParserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
                        solutionParserService.DisposeClassBaseClasses();


                        #region Total Begin Progress

                        if (progressMonitor != null) {

                            // The total step count comes from the project. TotalWorked is called
                            // after parsing, after the environment pass, after namespaces and once
                            // more in the finally block.
                            progressMonitor.TotalBeginProgress(CalculateProgressSteps(project));
                        }

                        #endregion

                        #region Analyze Files Panel

                        if (!showDetailsAsTaskList && (taskHelper != null)) {
                            taskHelper.SetProgressFormVisible(true);
                            Application.DoEvents();
                        }

                        #endregion

                        #region Language Processing

                        if (!showDetailsAsTaskList && (taskHelper != null)) {
                            taskHelper.EnableProgressCancel();
                            Refresh();
                        }

                        CheckStyleCopPrompt(showDetailsAsTaskList);

                        // Without a profile service, no language flags are passed to the parser.
                        Languages iProjectLanguages = 0;
                        IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));

                        if (profileService != null) {
                            iProjectLanguages = profileService.GetProfileLanguages(profileService.CurrentProfile);
                        }

                        // A failed or aborted parse returns null. The finally blocks still run the
                        // after-analysis hooks and reset the flags.
                        if (!solutionParserService.ParseSolutionWithProgress(this.solution, iProjectLanguages, progressMonitor, showDetailsAsTaskList)) {
                            return null;
                        }

                        #endregion

                        // BeforeAnalyze runs only after a successful parse. AfterAnalyze in the
                        // finally block runs in every case, including when this line was never
                        // reached.
                        ruleService.BeforeAnalyze(filteredData.ExcludeRules);

                        #region Analysis on the project level

                        if (progressMonitor != null) {

                            progressMonitor.TotalWorked();
                        }

                        if (!showDetailsAsTaskList) {
                            AnalyzeEnvironment();
                        }

                        if (progressMonitor != null) {

                            progressMonitor.TotalWorked();
                        }

                        #endregion

                        #region Analyze Namesapces

                        if (outputView != null) {
                            outputView.AddRow("\n  Analyzing namespaces...\n");
                        }

                        // Namespaces come from parserService and are walked by index. For a null
                        // dictionary the count stays 0 and the loop does not run.
                        NamespaceListDictionary namespaces = parserService.Namespaces;
                        int count = 0;

                        if (namespaces != null) {
                            count = namespaces.Count;
                        }

                        if (progressMonitor != null) {
                            progressMonitor.BeginProgress("Analyzing namespaces...", count);
                        }

                        for (int i = 0; i < count; i++) {
                            INamespace nspace = namespaces[i];

                            // A namespace is skipped when it is null or has no projects. Progress
                            // is reported before the "ASP" and project-membership checks, so those
                            // namespaces still advance the bar.
                            if (nspace != null) {
                                if (nspace.Projects != null) {
                                    if (nspace.Projects.Count > 0) {
                                        if (progressMonitor != null) {
                                            progressMonitor.Worked("Namespace \"" + nspace.Name + "\"", i);
                                        }

                                        if (nspace.FullyQualifiedName != "ASP") {
                                            // Only namespaces whose project list contains this
                                            // project's name are analyzed.
                                            if (nspace.Projects.Contains(project.Name)) {
                                                AnalyzeNamespace(nspace);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (progressMonitor != null) {
                            progressMonitor.Done();
                            progressMonitor.TotalWorked();
                        }

                        #endregion

                        // violationCount takes the number of violations collected so far, before
                        // the project-level pass in AnalyzeProject2.
                        if (violations != null) {
                            violationCount += violations.Count;
                        }

                        if (outputView != null) {
                            int nViolationCount = (violations != null ? violations.Count : 0);

                            // For example, 1 violation gives "1 violation", while 0 or 3 keep the
                            // plural "violations".
                            string h0001 = string.Format("  Namespace analysis complete --  {0} violations\n\n", nViolationCount.ToString());

                            if (nViolationCount == 1) {
                                h0001 = h0001.Replace("violations", "violation");
                            }
                            outputView.AddRow(h0001);
                        }

                        // Project-level analysis uses the same exclusion options and language set
                        // as the namespace pass.
                        bool result = AnalyzeProject2(project, filteredData, iProjectLanguages);
                    }
                } catch (System.ComponentModel.WarningException) {
                    // A cancel is not rethrown. Control falls through to the finally block, so a
                    // partial report is still built and returned.
                    if (progressMonitor != null) {
                        progressMonitor.Done();
                    }

                    Application.DoEvents();

                    if (outputView != null) {
                        outputView.AddRow("\n\n  Analysis was cancelled by user\n");
                    }

                } finally {
                    // The duration covers parsing and analysis but not the report preparation
                    // below.
                    analysisDuration = analyzeTimer.GetTime();

                    // Exceptions from reporting are only logged here, so the progress form release
                    // and monitor shutdown after this block always run.
                    try {
                        #region AfterAnalyze

                        ruleService.AfterAnalyze();
                        pluginService.AfterAnalyze();
                        if (progressMonitor != null) {
                            progressMonitor.TotalWorked();
                            progressMonitor.BeginProgress("Preparing report...", 1);
                        }

                        propertyService.SetProperty("PlaceMessagesToOutputWindow", false.ToString());

                        #endregion

                        #region DisposeClassBaseClasses

                        SolutionParserService reportParserService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
                        reportParserService.DisposeClassBaseClasses();

                        #endregion

                        #region Fill Violation View

                        // Whatever Reserve returns is disposed when the block ends. If it throws,
                        // the rest of reporting is skipped and the exception is logged by the
                        // catch below.
                        using (MemoryFailPoint memoryFailPoint = MemoryReservation.Reserve(10)) {
                            if (violations != null) {

                                if (ShouldShowViolations() && (viewGridService != null) && (progressMonitor != null)) {
                                    string message = "Preparing violation report...";

                                    // For example, 5 violations show "Loading Report of 5
                                    // violations...", 1 shows the singular form, and 0 keeps
                                    // "Preparing violation report...".
                                    if (violationCount > 1) {
                                        message = string.Format(CultureInfo.InvariantCulture, "Loading Report of {0} violations...", violationCount.ToString());
                                    } else if (violationCount == 1) {
                                        message = "Loading Report of 1 violation...";
                                    }

                                    progressMonitor.Worked(message, 1);

                                    if (viewGridService.SolutionView() != null) {
                                        viewGridService.SolutionView().UpdateSummary(null, false);
                                    }

                                    // The summary is reset first, then the grid is given the new
                                    // violations, told the solution changed, and has its current
                                    // view cleared before the command handler runs.
                                    viewGridService.SetRules(violations);

                                    viewGridService.NotifySolutionChanged();

                                    viewGridService.ClearCurrentView();

                                    if (!showDetailsAsTaskList) {
                                        InvokeCommandHandler();
                                    }
                                }
                            }
                        }

                        #endregion

                        #region Log the statistics

                        // The count defaults to violationCount. It is replaced by the grid's
                        // solution rule count when that is available.
                        int businessRuleCount = violationCount;
                        bool rulesCounted = false;

                        if (ShouldShowViolations() && (viewGridService != null)) {

                            if (viewGridService.CurrentSolutionRules() != null) {
                                businessRuleCount = viewGridService.CurrentSolutionRules().Count;
                                rulesCounted = true;
                            }
                        }

                        // In task-list mode without a grid count, violations are run through the
                        // exclusion filters. A non-null result replaces the field, so the filtered
                        // set is what the method returns.
                        if (!rulesCounted && showDetailsAsTaskList) {
                            RulesCollection filtered = ExclusionFilter.FilterRules(violations, filteredData.ExcludeViolations, filteredData.ExcludeRules, filteredData.ExcludeFiles, filteredData.ExcludeProjects, filteredData.SeverityThresholdValue);
                            if (filtered != null) {
                                businessRuleCount = filtered.Count;
                                violations = filtered;
                            }
                        }


                        #endregion

                        #region Set the tasks to complete and display the output message

                        // pendingCount is passed for both of the last two arguments.
                        ReportSummary(violationCount, businessRuleCount, pendingCount, pendingCount);

                        #endregion

                        #region Display the violations in the error list

                        if (violations != null && !showDetailsAsTaskList) {
                            DisplayViolationsInErrorList(violations);
                        }
                        #endregion
                    } catch(Exception ex) {
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }

                    // The progress form is released outside the try/catch so it closes even when
                    // reporting fails.
                    if (!showDetailsAsTaskList && (taskHelper != null)) {
                        taskHelper.ReleaseProgressForm(true);
                    }

                    if (progressMonitor != null) {
                        progressMonitor.Done();
                        progressMonitor.TotalDone();
                    }
                }
            } finally {

                // violationCount is zeroed here, so the counts reach the caller only through
                // ReportSummary. Clearing isAnalyzing here lets the next call run.
                UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = false;

                IStatisticsService statisticsService = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));

                if (statisticsService != null) {
                    statisticsService.SendStatistics();
                }

                violationCount = 0;
                isAnalyzing = false;
                ReleaseAnalysis();
                // The log line records the project name and the totalLines counter after analysis.
                string message = "Analyzed project \"" + project.Name + "\", #Lines: " + totalLines.ToString();
                UnhandledExceptionManager.LogHandler(message);

            }

            // This step runs only after the state has been released and only in interactive mode:
            // it clears the grid's pending rules and writes its rules to the log.
            if (!showDetailsAsTaskList) {
                viewGridService.ClearPendingRules();

                viewGridService.DumpRulesToLog();
            }

            // The returned collection is the object held in the field, so a later ResetState
            // clears it in place unless the field was replaced by the filtered set.
            return violations;
        }


        #endregion

        #region Uninitialize
        /// <summary>
        /// Unloading clears counters, collections and the error list but does not reload the grid's
        /// solution rules.
        /// </summary>
        public override void UnloadService() {
            ResetState(false);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A context carrying the UI invoker service is built, and its RunOnUserInterface starts
        /// asynchronously through the delegate's BeginInvoke. The handler returns without waiting
        /// for it.
        /// </summary>
        private void OnIdleInvoke(object sender, EventArgs e) {

            UiInvokeContext context = new UiInvokeContext();
            context.InvokerService = (UserInterfaceInvokerService)ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
            UiInvocationDelegate invocation = new UiInvocationDelegate(context.RunOnUserInterface);
            IAsyncResult result = invocation.BeginInvoke(null, null);
        }

        /// <summary>
        /// The argument is not used; ResetState passes null.
        /// </summary>
        private void ResetAnalysisState(object o) {
            ViolationViewGridService viewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));

            if (viewGridService != null) {
                viewGridService.ReloadSolutionRules();
            }
        }

        private void ResetState(bool resetProjectViolationData) {
            ResetState(resetProjectViolationData, false);
        }

        /// <summary>
        /// Counters and references are cleared first. The error list is cleared unless the flag is
        /// set, and solution rules are reloaded on request. Finally both the Violations property's
        /// collection and the violations field are emptied in place.
        /// </summary>
        private void ResetState(bool resetProjectViolationData, bool doNotDeleteUnitTestTasks) {
            solution = null;
            progressMonitor = null;
            pendingCount = 0;
            ParseErrorCount = 0;
            violationCount = 0;
            if (!doNotDeleteUnitTestTasks) {
                ClearErrorList();
            }

            if (resetProjectViolationData) {
                ResetAnalysisState(null);
            }

            if (Violations != null) {
                Violations.Clear();
            }

            if (violations != null) {
                violations.Clear();
            }
        }

        /// <summary>
        /// Dropping the provider after clearing its tasks makes later calls do nothing until a
        /// provider is assigned again.
        /// </summary>
        private void ClearErrorList() {
            if (errorListProvider != null) {
                errorListProvider.Tasks.Clear();
                errorListProvider = null;
            }
        }
        #endregion
    }
}
