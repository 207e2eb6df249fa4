/*
 * Runs rule analysis over a set of project files, drives the progress UI and output view, and
 * hands the resulting violations to the violation views. A guard on the shared isAnalyzing flag
 * rejects a second run while one is in progress. Setup sits in its own try, which clears the flag
 * and rethrows on failure. The main phase parses the open solution, calls
 * ruleService.BeforeAnalyze, runs AnalyzeProjectFile on each file and moves the run's Violations
 * into the violations field. An inner finally reports the results, and an outer finally resets
 * violationCount and isAnalyzing and calls ReleaseAnalysis.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime;
using System.Windows.Forms;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
    internal sealed partial class AnalyzeService : AbstractService, IAnalyzeService
    {
        /// <summary>
        /// Analyzes the specified files.
        /// </summary>
        /// <param name="files">Files that will be analyzed.</param>
        /// <returns>Collection of analyze violations.</returns>
        public RulesCollection Analyze(IProjectFile[] files,
            bool usePanel)
        {
            // Runs as an interactive analysis (isBatch false), so the exclude-file check in the
            // file loop and the batch re-filtering of the report phase never apply.
            return Analyze(files, usePanel,
                false,
                new AnalysisOptions(null, null, null, null, 0, true));
        }

        /// <summary>
        /// usePanel and isBatch decide whether the AnalyzeFilesPanel progress form is used. isBatch
        /// also skips the error-list, output and session clearing and enables exclusion filtering
        /// from options. The call returns null if an analysis is already running or if solution
        /// parsing fails.
        /// </summary>
        public RulesCollection Analyze(IProjectFile[] files,
            bool usePanel,
            bool isBatch,
            //  Config for analyzing.
            AnalysisOptions options)
        {
            // The duration is zeroed before the guard, so a rejected call also leaves
            // analysisDuration at 0.
            analysisDuration = 0.0;
            TalreLio.Core.Win32.PerformanceTimer timer = new TalreLio.Core.Win32.PerformanceTimer();

            timer.StartTime();

            // Guards against a second analysis starting while one is running; the flag is cleared
            // in the catch or the outer finally below.
            if (isAnalyzing)
            {
                // Callers must handle null here, because nothing was analyzed and no state was
                // changed apart from the duration.
                return null;
            }

            if (!isBatch)
            {
                // Only interactive runs clear the error list first; batch runs leave the existing
                // entries in place.
                ClearErrorList2();
            }

            ShowMemoryPrompt = false;
            // From here on the flag must be cleared on every exit: by the catch below for setup
            // failures, or by the outer finally for everything after setup.
            isAnalyzing = true;
            reportLoaded = false;

            // These are declared outside the try so that the catch and the later finally blocks
            // can still reach them; a null searchStrategy turns off every panel progress call.
            AnalyzeFilesPanel searchStrategy = null;
            ViolationViewGridService editorService = null;

            try
            {

            InstantReviewWorkersPool.Instance.Shutdown();

            // Pumps pending Windows messages so the UI can repaint before the long synchronous
            // preparation.
            Application.DoEvents();

            PrepareAnalysis(isBatch);

            editorService =
                (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            // When violations are not to be shown, the panel lookup is skipped and searchStrategy
            // stays null for the whole run.
            if (ShouldShowViolations())
            {
                if (editorService != null)
                {
                    if (editorService.SolutionView() != null)
                    {
                        try
                        {
                            // The `as` cast yields null when the third ancestor is not an
                            // AnalyzeFilesPanel. A null parent in the chain throws, and the
                            // exception is logged below, which also leaves searchStrategy null.
                            searchStrategy = editorService.SolutionView().Parent.Parent.Parent as AnalyzeFilesPanel;
                        }
                        catch (Exception ex)
                        {
                            IHandledExceptionService hs = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            // The failure is logged only if the handled-exception service is
                            // registered; either way the analysis continues without the panel.
                            if (hs != null)
                            {
                                hs.LogExceptionHandler(ex);
                            }
                        }
                    }
                }

                if (!isBatch)
                {
                    if (usePanel && searchStrategy != null)
                    {
                        // The tab layout is refreshed only for the rules, excluded-rules, files
                        // and projects scopes, but the progress form is shown whatever the scope.
                        if (editorService.CurrentScope() ==
                            ViolationViewGridService.ViewScope.Rules ||
                                                    editorService.CurrentScope() ==
                                ViolationViewGridService.ViewScope.ExcludedRules ||
                                                    editorService.CurrentScope() ==
                                ViolationViewGridService.ViewScope.Files ||
                                                    editorService.CurrentScope() ==
                                ViolationViewGridService.ViewScope.Projects)
                        {
                            searchStrategy.RefreshTabLayout();
                        }
                        searchStrategy.ShowProgressForm();
                    }
                }
            }

            // Rules are reset before the main try; a failure up to here clears isAnalyzing and is
            // rethrown.
            ResetRules();
            }
            catch
            {
                // Setup failed after the flag was set, so the flag is cleared here; a bare throw
                // rethrows the original exception with its stack.
                isAnalyzing = false;
                if (!isBatch && usePanel && searchStrategy != null)
                {
                    searchStrategy.ReleaseProgressForm(true);
                }
                throw;
            }

            try
            {
                // The checkbox flag stays set for the whole main phase and is switched back off in
                // the outer finally.
                UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = true;

                ResetState(true, isBatch);

                //  Gets property service.
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

                // bool.ToString gives "True"; the report phase writes "False" back, so messages go
                // to the output window only while the analysis runs.
                propertyService.SetProperty("PlaceMessagesToOutputWindow", true.ToString());

                //  Gets configuration value for log details property.
                //  Basic / advanced.
                string logDetails = propertyService.GetProperty("LogDetails", "");
                // Only an empty value matches here, because string.Compare ranks null below "".
                // The stored property becomes "basic", but the local stays "", so
                // LogUnhandledExceptions is false for this run.
                if (string.Compare(logDetails, "", false) == 0)
                {
                    propertyService.SetProperty("LogDetails", "basic");
                }
                if (logDetails != null)
                {
                    if (logDetails.Length > 0)
                    {
                        // Lower-casing makes the check below case-insensitive: "Advanced" becomes
                        // "advanced" and turns logging on, while "basic" leaves it off.
                        logDetails = logDetails.ToLower();
                    }
                }
                //  Sets analyze type.
                LogUnhandledExceptions = string.Compare(logDetails, "advanced", false) == 0;

                // Holds the raw violation count of this run; it stays 0 if there is no open
                // solution or if the run is cancelled before the results are collected.
                int testWarnings = 0;

                try
                {
                    try
                    {
                        if (!isBatch)
                        {
                            //  Inits ProgressMonitor.
                            progressMonitor = statusBarService.ProgressMonitor;
                        }

                        // In interactive runs the solution view is refreshed and the session's
                        // current rule is cleared, so no earlier selection carries into the new
                        // results.
                        if (!isBatch)
                        {
                            editorService.RefreshSolutionView();

                            SessionService sessionService = (SessionService)ServiceManager.Services.GetService(typeof(SessionService));

                            if (sessionService.GetSession() != null)
                            {
                                sessionService.GetSession().SetRule(null);
                            }
                        }

                        IProjectService projectService =
                            (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                        // The solution is stored in a field. If it is null, the whole body is
                        // skipped and only the report phase runs, against whatever the violations
                        // field already holds.
                        solution = projectService.CurrentOpenSolution;

                        if (solution != null)
                        {
                            //  Clears output.
                            if (outputView != null && !isBatch)
                            {
                                outputView.Clear();
                            }

                            //  Clears loaded assemblies.
                            SolutionParserService reflectionService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
                            // Loaded class data is disposed before parsing, and again in the
                            // report phase once analysis ends.
                            reflectionService.DisposeClassBaseClasses();

                            // The overall progress total comes from CalculateProgressSteps. This
                            // method itself advances it with TotalWorked after parsing, after the
                            // file loop and in the report phase.
                            if (progressMonitor != null)
                            {
                                //  Defines monitor total work.
                                progressMonitor.TotalBeginProgress(CalculateProgressSteps(files));
                            }

                            if (!isBatch)
                            {
                                if (usePanel && searchStrategy != null)
                                {
                                    searchStrategy.SetProgressFormVisible(true);
                                    Application.DoEvents();
                                }
                            }

                            if (!isBatch)
                            {
                                if (usePanel && searchStrategy != null)
                                {
                                    searchStrategy.EnableProgressCancel();
                                    Refresh();
                                }
                            }

                            // The StyleCop prompt check runs before parsing and receives the batch
                            // flag.
                            CheckStyleCopPrompt(isBatch);

                            Application.DoEvents();

                            //  Gets profile languages.
                            Languages profileLanguage = 0;
                            IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
                            // Without a profile service the languages value stays 0 and is passed
                            // as-is to both parsing and per-file analysis.
                            if (profileService != null)
                            {
                                profileLanguage = profileService.GetProfileLanguages(profileService.CurrentProfile);
                            }

                            // Returning from inside the try still runs both finally blocks
                            // (reporting, flag reset, ReleaseAnalysis), but it skips the
                            // pending-rules cleanup after them, and the caller receives null.
                            if (!reflectionService.ParseSolutionWithProgress(
                                solution,
                                profileLanguage,
                                progressMonitor,
                                isBatch))
                            {
                                return null;
                            }

                            Application.DoEvents();

                            //  Perform before analyzing.
                            ruleService.BeforeAnalyze(options.ExcludeRules);

                            if (progressMonitor != null)
                            {
                                //  Monitor push one work.
                                progressMonitor.TotalWorked();
                            }

                            if (outputView != null)
                            {
                                // The project name argument is string.Empty, so the header prints
                                // with an empty project slot.
                                outputView.AddRow(string.Format("\n  ------ Analysis started: Project: {0} ------", string.Empty));

                                outputView.AddRow("\n  Analyzing...");
                            }

                            // The excluded attribute and region names are read once and shared by
                            // every file in the loop.
                            string[] excludedAttributeNames = ExclusionFilter.GetExcludedAttributeNames();
                            string[] excludedRegionNames = ExclusionFilter.GetExcludedRegionNames();

                            // kk is the 1-based position reported to the monitor. It advances only
                            // for files that reach the progress call, so for [a, null, b] the
                            // values are a→1 and b→2, against a progress total of 3.
                            int kk = 1;
                            int fileCount = 0;

                            if (files != null)
                            {
                                fileCount = files.Length;
                            }

                            if (progressMonitor != null)
                            {
                                //  Presets the monitor progressbar.
                                progressMonitor.BeginProgress("Analyzing files...", fileCount);
                            }

                            // Running total of the lines of files already processed; it is updated
                            // after the statistics call, so each call sees the lines of the
                            // earlier files only.
                            int codeLines = 0;

                            // testConfigs is simply the index into files; null entries are skipped
                            // without touching the progress or statistics.
                            for (int testConfigs = 0; testConfigs < fileCount; testConfigs++)
                            {
                                IProjectFile projectFile = files[testConfigs];

                                if (projectFile == null)
                                {
                                    continue;
                                }

                                if (isBatch)
                                {
                                    //  Check if current file has to be excluded.
                                    if (options.ExcludeFiles != null)
                                    {
                                        // Files are excluded only in batch mode and only when
                                        // options supplies an exclude list.
                                        if (ContainsFile(projectFile, options.ExcludeFiles))
                                        {
                                            continue;
                                        }
                                    }
                                }

                                FxCopMappingAttribute[] fxCopMapping = null;

                                // Suppression mappings are fetched and project properties cached
                                // once per file, not once per project. A file without a project is
                                // analyzed with a null mapping.
                                if (projectFile.Project != null)
                                {
                                    fxCopMapping =
                                        ExclusionFilter.GetProjectSuppressRules(projectFile.Project);
                                    projectFile.Project.CacheProperties();
                                }

                                if (progressMonitor != null)
                                {
                                    // The displayed path is passed through CompactPath before
                                    // being reported with the current kk, and kk is then
                                    // incremented.
                                    progressMonitor.Worked(NativeMethods.CompactPath("Processing \"" + projectFile.FullName +
                                                                    "\"", 50), kk++);
                                }

                                bool ok = false;

                                //  Analyzes current file.
                                ok = AnalyzeProjectFile(projectFile.Project,
                                    projectFile, options, excludedAttributeNames, excludedRegionNames,
                                        fxCopMapping, profileLanguage);

                                // Refresh runs after every file, whatever the result, so the UI
                                // updates between files.
                                Refresh();

                                IStatisticsService statistics =
                                    (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));

                                if (statistics != null)
                                {
                                    if (projectFile.Project != null)
                                    {
                                        if (projectFile.Project.Solution != null)
                                        {
                                            // The statistics service gets the solution name, the
                                            // lines of the files before this one, and 1. With
                                            // files of 100 and 50 lines, the calls pass 0 and then
                                            // 100.
                                            statistics.UpdateProjectStatistics(
                                                projectFile.Project.Solution.Name, codeLines, 1);
                                        }
                                    }
                                }

                                if (projectFile != null)
                                {
                                    codeLines += projectFile.Lines;
                                }

                                // A false result stops the loop, so the remaining files are not
                                // analyzed. The violations found so far are still collected below.
                                if (!ok)
                                {
                                    break;
                                }
                            }

                            if (progressMonitor != null)
                            {
                                //  Monitor push one work.
                                progressMonitor.TotalWorked();
                            }

                            // This run's results are moved from the Violations collection into the
                            // violations field and Violations is cleared. violationCount is
                            // increased even when the violations field is null and the results are
                            // dropped.
                            if (Violations != null)
                            {
                                testWarnings = Violations.Count;
                                violationCount += testWarnings;
                                if (violations != null)
                                {
                                    violations.AddRange(Violations);
                                }
                                Violations.Clear();
                            }
                        }
                    }
                    //  User interrupted the analyzing...
                    catch (WarningException)
                    {
                        if (progressMonitor != null)
                        {
                            progressMonitor.Done();
                        }

                        Application.DoEvents();

                        if (outputView != null)
                        {
                            outputView.AddRow("\n\n  Analysis was cancelled by user\n");
                        }
                    }
                }
                finally
                {
                    // The duration is taken before report preparation, so it covers setup, parsing
                    // and file analysis only.
                    analysisDuration = timer.GetTime();

                    // The whole report phase is wrapped so that a failure is logged and swallowed.
                    // After it, the progress form is still released and the monitor stopped.
                    try
                    {
                        ruleService.AfterAnalyze();
                        pluginService.AfterAnalyze();

                        if (progressMonitor != null)
                        {
                            //  Monitor push one work.
                            progressMonitor.TotalWorked();

                            //  Presets the task monitor progressbar.
                            progressMonitor.BeginProgress("Preparing report...", 1);
                        }

                        propertyService.SetProperty("PlaceMessagesToOutputWindow", false.ToString());

                        SolutionParserService reflectionService = (SolutionParserService)ServiceManager.Services.GetService(typeof(SolutionParserService));
                        reflectionService.DisposeClassBaseClasses();

                        string message;

                        // The memory reservation is held only while the violations are handed to
                        // the view, and the using block releases it afterwards.
                        using (MemoryFailPoint memoryFailPoint = TalreLio.Core.Utils.MemoryReservation.Reserve(10))
                        {
                            if (violations != null)
                            {
                                //  Shows results.
                                if (ShouldShowViolations() && editorService != null && progressMonitor != null)
                                {
                                    message = "Preparing violation report...";
                                    // The wording depends on the accumulated count: 5 gives
                                    // "Loading Report of 5 violations...", 1 gives the singular
                                    // text, and 0 keeps "Preparing violation report...".
                                    if (violationCount > 1)
                                    {
                                        message = string.Format(
                                            CultureInfo.InvariantCulture,
                                            "Loading Report of {0} violations...",
                                                violationCount.ToString());
                                    }
                                    else if (violationCount == 1)
                                    {
                                        message = "Loading Report of 1 violation...";
                                    }
                                    progressMonitor.Worked(message, 1);

                                    if (editorService.SolutionView() != null)
                                    {
                                        editorService.SolutionView().UpdateSummary(null, false);
                                    }
                                    // The view is given the full collection first, then notified
                                    // of the change, and only then is its current view cleared.
                                    editorService.SetRules(violations);
                                    editorService.NotifySolutionChanged();

                                    editorService.ClearCurrentView();

                                    if (!isBatch)
                                    {
                                        InvokeCommandHandler();
                                    }
                                }
                            }
                        }
                        // tw is the count used for the summary. It starts as the raw count and is
                        // replaced by the view's current solution rules count when that is
                        // available.
                        int tw = testWarnings;
                        bool countedFromView = false;
                        //  Adjust #Warnings for further statistics.
                        if (ShouldShowViolations() && editorService != null)
                        {
                            if (editorService.CurrentSolutionRules() != null)
                            {
                                tw = editorService.CurrentSolutionRules().Count;
                                countedFromView = true;
                            }
                        }

                        // Batch runs whose count did not come from the view re-filter the results
                        // with the option exclusions and severity threshold. The violations field
                        // is replaced, so the filtered set is also what the method returns.
                        if (isBatch && !countedFromView)
                        {
                            RulesCollection validWarnings = ExclusionFilter.FilterRules(violations,
                                options.ExcludeViolations, options.ExcludeRules, options.ExcludeFiles, options.ExcludeProjects, options.SeverityThresholdValue);
                            if (validWarnings != null)
                            {
                                tw = validWarnings.Count;
                                violations = validWarnings;
                            }
                        }

                        // The summary gets both the raw count and the adjusted count, together
                        // with the pending and parse-error counts.
                        ReportSummary(testWarnings, tw, pendingCount, ParseErrorCount);

                        if (violations != null && !isBatch)
                        {
                            // Only interactive runs push the violations into the error list; batch
                            // runs leave it untouched.
                            DisplayViolationsInErrorList(violations);
                        }
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(ex);
                    }

                    // The progress form is released here on every path that passed setup,
                    // including cancellation and report failures.
                    if (!isBatch)
                    {
                        if (usePanel && searchStrategy != null)
                        {
                            searchStrategy.ReleaseProgressForm(true);
                        }
                    }

                    // Done ends the per-file progress bar, and TotalDone below ends the overall
                    // one.
                    if (progressMonitor != null)
                    {
                        progressMonitor.Done();
                    }

                    if (progressMonitor != null)
                    {
                        //  Stops the monitor progress bar.
                        progressMonitor.TotalDone();
                    }
                }
            }
            finally
            {
                //  Undefines unhandled exception settings.
                UnhandledExceptionManager.DontShowExceptionCheckBoxVisible = false;

                // Statistics are sent on every path that passed setup, including parse failure and
                // exceptions that propagate to the caller.
                IStatisticsService statistics =
                    (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));
                if (statistics != null)
                {
                    statistics.SendStatistics();
                }

                // The accumulated count is reset so the next run's report wording starts from 0.
                violationCount = 0;
                // Clearing the flag here, together with ReleaseAnalysis below, pairs with the
                // setup at the start of the method.
                isAnalyzing = false;

                ReleaseAnalysis();

                if (files != null)
                {
                    // The logged line count comes from the totalLines field, not from the local
                    // codeLines tally of the file loop.
                    string logMessage = "Analyzed project file(s): " + files.Length +
                        "\", #Lines: " + totalLines;
                    UnhandledExceptionManager.LogHandler(logMessage);
                }
            }

            // Reached only when the main try finishes without an exception and without the early
            // null return, and only for interactive runs.
            if (!isBatch)
            {
                editorService.ClearPendingRules();
                editorService.DumpRulesToLog();
            }

            // Returns the violations field, which batch runs may have replaced with the filtered
            // collection above.
            return violations;
        }
        /// <summary>
        /// Analyzes the specified file.
        /// </summary>
        /// <param name="file">Project file to analyze.</param>
        /// <param name="language">Languages to analyze.</param>
        /// <returns></returns>
        public RulesCollection AnalyzeFile(IProjectFile file,
            Languages language)
        {
            // Delegates to the four-argument overload, passing null for its two middle arguments.
            return AnalyzeFile(file, null, null, language);
        }
    }
}
