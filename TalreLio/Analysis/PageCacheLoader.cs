namespace Analysis {
    using System;
    using System.Collections.Generic;
    using AbstractService = TalreLio.Core.Services.AbstractService;
    using FileCollection = TalreLio.CodeItRight.Sdk.Core.Collections.FileCollection;
    using ICRDataService = TalreLio.CodeObjectModel.Reflection.ICRDataService;
    using IStatusBarService = TalreLio.CodeObjectModel.Reflection.IStatusBarService;
    using ProjectCollection = TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection;
    using RulesCollection = TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;

    /// <summary>
    /// Interacts with the data of CodeIt.Right 
    /// </summary>
    internal sealed class PageCacheLoader : AbstractService, ICRDataService {
        /// <summary>
        /// Loading flag
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// Cancel flag
        /// </summary>
        private bool cancelRequested = false;

        /// <summary>
        /// Relative paths of the files that were analyzed
        /// </summary>
        private string[] analyzeList;
        /// <summary>
        /// File filtering settings
        /// </summary>
        private Dictionary<string, object> fileFilters;

        /// <summary>
        /// Does no setup: fileFilters is created only in InitializeService, and until then
        /// GetProperty returns defaults and SetProperty drops its values.
        /// </summary>
        public PageCacheLoader() {
        }

        /// <summary>
        /// True only between the moment LoadExcludes(string) raises its flag and the end of that
        /// method's finally block.
        /// </summary>
        public bool IsLoading {
            get {
                return this.isLoading;
            }
        }

        /// <summary>
        /// Reading this property has side effects. It pumps pending window messages so a Cancel
        /// click can run. If a cancel was requested, it consumes the request and clears the
        /// solution view summary, so one request aborts only the first check that sees it and the
        /// next load starts uncancelled.
        /// </summary>
        private bool IsCancelled {
            get {
                System.Windows.Forms.Application.DoEvents();
                if (this.cancelRequested) {
                    this.cancelRequested = false;
                    this.ResetLoadingMessage();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Initializes this instance
        /// </summary>
        public override void InitializeService() {
            // Base initialization runs first, then a fresh empty dictionary replaces any filters a
            // previous load stored.
            base.InitializeService();
            this.fileFilters = new System.Collections.Generic.Dictionary<string, object>();
        }

        /// <summary>
        /// Unloads this instance
        /// </summary>
        public override void UnloadService() {
            base.UnloadService();
            // The dictionary is cleared rather than set to null, so the property accessors keep
            // working after unload but find no keys.
            if (this.fileFilters != null)
                this.fileFilters.Clear();
        }

        /// <summary>
        /// Returns the reportProfile attribute of the CRData root in the grid service's solution
        /// data file. It returns null when the grid service is missing, the file doesn't exist or
        /// is empty, or reading fails. isUserProfile starts as true and is overwritten only when a
        /// profile name is present and the isUserProfile attribute parses as a bool; e.g.
        /// reportProfile="X" with isUserProfile="False" yields "X" and false.
        /// </summary>
        public string ReadReportProfile(out bool isUserProfile) {
            isUserProfile = true;
            ViolationViewGridService gridService = (ViolationViewGridService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null) {
                string dataFile = gridService.SolutionDataFile();
                if (System.IO.File.Exists(dataFile)) {
                    System.AppDomain domain = System.AppDomain.CurrentDomain;
                    // The resolve handler and the extra probe paths are active only during this
                    // read; the finally block removes both whether the read returns, throws or
                    // finds nothing.
                    domain.AssemblyResolve += new System.ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
                    try {
                        // Slot 0 holds the rules directory and slot 1 the plugins directory;
                        // either stays null when its service isn't registered.
                        string[] additionalPaths = new string[2];
                        TalreLio.CodeItRight.RulesEngine.Services.IRuleService ruleService = (TalreLio.CodeItRight.RulesEngine.Services.IRuleService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IRuleService));
                        if (ruleService != null)
                            additionalPaths[0] = ruleService.RulesDirectory;

                        TalreLio.CodeItRight.Services.PluginService pluginService = (TalreLio.CodeItRight.Services.PluginService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.Services.PluginService));
                        if (pluginService != null)
                            additionalPaths[1] = pluginService.PluginsDirectory;


                        TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = additionalPaths;

                        using (System.IO.StreamReader streamReader = new System.IO.StreamReader(dataFile, System.Text.Encoding.UTF8)) {
                            using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(streamReader)) {
                                // A null XmlResolver keeps the reader from fetching external
                                // resources such as DTDs referenced by the file.
                                reader.XmlResolver = null;
                                // An empty file leaves the reader at EOF before any read, and the
                                // method then reports no profile.
                                if (reader.EOF) {
                                    reader.Read();
                                    return null;
                                }

                                // Any root other than CRData is a format error; the catch below
                                // logs it, and the method returns null.
                                if (!reader.IsStartElement("CRData"))
                                    throw new System.FormatException();

                                string result = reader.GetAttribute("reportProfile");
                                if (!string.IsNullOrEmpty(result)) {
                                    bool userProfile = false;
                                    if (bool.TryParse(reader.GetAttribute("isUserProfile"), out userProfile))
                                        isUserProfile = userProfile;
                                }

                                return result;
                            }
                        }
                    } catch (System.Exception ex) {
                        // Failures are logged and swallowed, and control falls through to the
                        // final return null.
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                    } finally {
                        TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = null;
                        // Unsubscribing with a new delegate works because delegates compare equal
                        // when target and method match.
                        domain.AssemblyResolve -= new System.ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only raises the flag; the running load notices it at its next IsCancelled check, which
        /// also clears it. DoEvents lets queued UI work run right away.
        /// </summary>
        public void Cancel() {
            this.cancelRequested = true;
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Returns the stored filter value for key, or defaultValue when the key is absent or the
        /// dictionary hasn't been created yet.
        /// </summary>
        public object GetProperty(string key, object defaultValue) {
            if (this.fileFilters != null && this.fileFilters.ContainsKey(key))
                return this.fileFilters[key];

            return defaultValue;
        }

        /// <summary>
        /// Values read from XML are stored as strings, and Convert.ToBoolean turns "True" or
        /// "false" into a bool. Text that can't be converted, e.g. "yes", throws inside the try and
        /// falls back to defaultValue.
        /// </summary>
        public bool GetProperty(string key, bool defaultValue) {
            if (this.fileFilters != null &&
                this.fileFilters.ContainsKey(key)) {
                try {
                    return Convert.ToBoolean(this.fileFilters[key]);
                } catch (System.Exception) {
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Adds the key or overwrites its value. Before InitializeService has run the call is
        /// ignored because fileFilters is still null. Stored values are written out by
        /// WriteFileFilters on the next save.
        /// </summary>
        public void SetProperty(string key, object value) {
            if (this.fileFilters != null) {
                if (!this.fileFilters.ContainsKey(key))
                    this.fileFilters.Add(key, value);
                else
                    this.fileFilters[key] = value;
            }
        }

        /// <summary>
        /// Variant without UI: reads the data file at path and hands copies of slots 1 to 4 back
        /// through the ref parameters, logging each count and printing it to the console unless
        /// silent. The ref collections keep their incoming values when the file is missing or
        /// yields fewer than four collections; excludedProjects changes only when a fifth slot
        /// exists.
        /// </summary>
        public void LoadExcludes(string path, ref RulesCollection excludedViolations, ref RulesCollection excludedRules,
            ref FileCollection excludedFiles, ref ProjectCollection excludedProjects, ref string[] analyzedFiles, bool silent) {
            // A null path returns before the closing blank console line is written.
            if (path == null)
                return;

            if (System.IO.File.Exists(path)) {
                try {
                    System.Collections.ICollection[] collections;
                    string[] fileList;
                    this.DeserializeExcludes(path, out collections, out fileList);
                    // Assigned before the collection check, so any existing file replaces
                    // analyzeList, possibly with null when the file has no AnalyzeList. That keeps
                    // the list for a later SaveExcludes.
                    analyzedFiles = this.analyzeList = fileList;

                    // The XML path always yields five slots; a null or shorter array can only come
                    // from the binary fallback, which returns whatever array was serialized or
                    // null on failure.
                    if (collections != null && collections.Length >= 4) {
                        // An empty slot is logged as zero, e.g. "Excluded violations: 0".
                        string violationsMessage = "Excluded violations: " + (collections[1] == null ? "0" : collections[1].Count.ToString());
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(violationsMessage);
                        if (!silent)
                            Console.WriteLine(violationsMessage);

                        // The slot is passed to the collection's copy constructor; the as cast
                        // yields null when the slot holds a different collection type.
                        excludedViolations = new RulesCollection(collections[1] as RulesCollection);
                        string rulesMessage = "Excluded rules: " + (collections[2] == null ? "0" : collections[2].Count.ToString());
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(rulesMessage);
                        if (!silent)
                            Console.WriteLine(rulesMessage);

                        excludedRules = new RulesCollection(collections[2] as RulesCollection);
                        string filesMessage = "Excluded files: " + (collections[3] == null ? "0" : collections[3].Count.ToString());
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(filesMessage);
                        if (!silent)
                            Console.WriteLine(filesMessage);

                        excludedFiles = new FileCollection(collections[3] as FileCollection);

                        // XML input always has five slots, while binary data may carry only four,
                        // in which case excludedProjects is left alone.
                        if (collections.Length == 5) {
                            string projectsMessage = "Excluded projects: " +
                                       (collections[4] == null ? "0" : collections[4].Count.ToString());
                            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(projectsMessage);
                            if (!silent)
                                Console.WriteLine(projectsMessage);

                            excludedProjects = new ProjectCollection(collections[4] as ProjectCollection);
                        }
                    }
                } catch (System.Exception ex) {
                    // Errors are logged and, unless silent, printed; ref parameters assigned
                    // before the failure keep their new values.
                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("CRDataLoader->LoadExcludes: ", ex);
                    if (!silent)
                        Console.WriteLine("Error loading excludes: " + ex.Message);
                }
            }
            // Every non-silent call with a non-null path ends with a blank console line, even when
            // the file doesn't exist.
            if (!silent)
                Console.WriteLine(string.Empty);
        }

        /// <summary>
        /// Loads the specified violation exclude list
        /// </summary>
        /// <param name="path">Path of exclude list xml</param>
        public void LoadExcludes(string path) {
            // Returns at once on re-entry, which DoEvents during a load can cause, and on a null
            // path. It also returns when the grid already reports its data loaded, so a loaded
            // solution is not overwritten.
            if (this.isLoading || path == null)
                return;

            ViolationViewGridService gridService = (ViolationViewGridService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null && gridService.IsDataLoaded())
                return;

            AnalyzeService analyzeService = (AnalyzeService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(AnalyzeService));

            if (System.IO.File.Exists(path)) {
                // isLoading and the analyze command's IsRunning flag are raised before any message
                // pumping, so code reached through DoEvents sees a load in progress; the outer
                // finally lowers both.
                this.isLoading = true;
                this.SetAnalyzeCommandRunning(true);
                IStatusBarService statusBar = (IStatusBarService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IStatusBarService));
                statusBar.Message = "Loading violations exclude list...";
                System.Windows.Forms.Application.DoEvents();
                try {
                    // Two try levels: the inner one logs any exception, and the outer finally
                    // restores cursor, flags, views and status bar on every exit, including the
                    // early returns taken on cancel.
                    try {
                        if (gridService != null)
                            gridService.UpdateSolutionView();

                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                        // Abort exclusion loading if cancelled
                        if (this.IsCancelled)
                            return;

                        System.Collections.ICollection[] collections;
                        // Besides the collections, this call sets analyzeList and may replace
                        // fileFilters from the file's FileFiltering element.
                        this.DeserializeExcludes(path, out collections, out this.analyzeList);

                        // Abort exclusion loading if cancelled
                        if (this.IsCancelled)
                            return;

                        // Slot 0, the active violations, is filled only by the binary fallback;
                        // for XML input it stays null, and the active-violation step below is
                        // skipped.
                        if (collections != null && collections.Length >= 4) {
                            RulesCollection activeViolations = collections[0] as RulesCollection;

                            if (gridService != null) {
                                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
                                    "Deserializing excluded violations: " +
                                    (collections[1] == null ? "0" : collections[1].Count.ToString()));
                                // Excluded violations replace the grid's rules list first, then
                                // excluded rules, files and projects are applied. A cancel check
                                // follows each step, so a cancel leaves the steps already done in
                                // place.
                                gridService.ReplaceRules(collections[1] as RulesCollection);

                                // Abort exclusion loading if cancelled
                                if (this.IsCancelled)
                                    return;

                                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
                                    "Deserializing excluded rules: " +
                                    (collections[2] == null ? "0" : collections[2].Count.ToString()));
                                gridService.AddExcludedRules(collections[2] as RulesCollection);

                                // Abort exclusion loading if cancelled
                                if (this.IsCancelled)
                                    return;

                                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
                                    "Deserializing excluded files: " +
                                    (collections[3] == null ? "0" : collections[3].Count.ToString()));
                                gridService.SetFiles(collections[3] as FileCollection);

                                // Abort exclusion loading if cancelled
                                if (this.IsCancelled)
                                    return;

                                if (collections.Length == 5) {
                                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("Deserializing excluded projects: " +
                                        (collections[4] == null ? "0" : collections[4].Count.ToString()));
                                    gridService.SetProjects(collections[4] as ProjectCollection);

                                    // Abort exclusion loading if cancelled
                                    if (this.IsCancelled)
                                        return;
                                }


                                // When project loading is skipped, active violations are not
                                // pushed, but refresh suppression is still lifted below.
                                if (!analyzeService.SkipProjectLoading) {
                                    if (activeViolations != null) {
                                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
                                            "Deserializing active violations: " +
                                            (activeViolations == null ? "0" : activeViolations.Count.ToString()));
                                        // The active list is handed to the grid and then finished
                                        // through OnViolationsSet with a null result. That skips
                                        // EndInvoke and only notifies the grid, resets the cursor
                                        // and clears the analyze command's running state.
                                        gridService.SetRules(activeViolations, true);

                                        // Abort exclusion loading if cancelled
                                        if (this.IsCancelled)
                                            return;

                                        this.OnViolationsSet(null);
                                        gridService.ClearCurrentView();
                                    }
                                }

                                gridService.IsRefreshSuppressed = false;
                            }
                        } else {
                            // Without usable collections, the grid's active list is replaced with
                            // an empty collection instead.
                            RulesCollection emptyViolations = new RulesCollection();

                            if (analyzeService != null) {
                                if (!analyzeService.SkipProjectLoading) {
                                    if (gridService != null) {
                                        gridService.SetRules(emptyViolations, true);

                                        // Abort exclusion loading if cancelled
                                        if (this.IsCancelled)
                                            return;

                                        this.OnViolationsSet(null);
                                    }
                                }
                            }

                            if (gridService != null)
                                gridService.IsRefreshSuppressed = false;
                        }

                        // Reached only without cancel or exception, so a cancelled or failed load
                        // leaves the grid not marked as loaded and a later call can try again.
                        if (gridService != null)
                            gridService.IsDataLoaded(true);
                    } catch (System.Exception ex) {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("CRDataLoader->LoadExcludes: ", ex);
                    }
                } finally {
                    // Cleanup runs on every exit from the try, including returns taken on cancel.
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                    // IsRunning is lowered only if still set, since OnViolationsSet may already
                    // have cleared it.
                    if (this.IsAnalyzeCommandRunning())
                        this.SetAnalyzeCommandRunning(false);

                    this.isLoading = false;

                    //refresh active violations view
                    if (gridService != null)
                        gridService.UpdateSolutionView();

                    if (gridService != null) {
                        if (gridService.CurrentView() != null) {
                            // The panel is found by walking three Parent links up from the current
                            // view; if the control tree is shaped differently, the cast yields
                            // null and the options are not reloaded.
                            AnalyzeFilesPanel panel =
                                gridService.CurrentView().Parent.Parent.Parent as AnalyzeFilesPanel;
                            if (panel != null) {
                                panel.LoadAnalyzeOptions();
                            }
                        }
                    }

                    // The status bar message set at the start is cleared, and DoEvents lets the
                    // cleared text and restored cursor show.
                    statusBar.Message = string.Empty;
                    System.Windows.Forms.Application.DoEvents();
                }
            } else if (gridService != null)
                gridService.IsDataLoaded(true);
        }

        /// <summary>
        /// Loads the specified violation report
        /// </summary>
        /// <param name="path">Path of report xml</param>
        public void LoadViolationReport(string path) {
            // Returns without work when the grid already holds solution rules, so a report never
            // replaces violations that are present.
            ViolationViewGridService gridService = (ViolationViewGridService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null) {
                if (gridService.CurrentSolutionRules() != null && gridService.CurrentSolutionRules().Count > 0)
                    return;
            }

            // The command registry is queried with this id and the result is cast to
            // AnalyzeSolutionCommand; IsAnalyzeCommandRunning and SetAnalyzeCommandRunning use the
            // same id.
            uint commandId = 8707U;
            CommandRegistryService registry =
                (CommandRegistryService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CommandRegistryService));
            AnalyzeSolutionCommand analyzeCommand = registry.FindCommand(commandId) as AnalyzeSolutionCommand;
            // A running analysis or a skipped project load also stops the method here, before the
            // file is touched.
            if (analyzeCommand.IsRunning)
                return;

            AnalyzeService analyzeService = (AnalyzeService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(AnalyzeService));
            if (analyzeService.SkipProjectLoading)
                return;

            if (System.IO.File.Exists(path)) {
                IStatusBarService statusBar = (IStatusBarService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IStatusBarService));
                statusBar.Message = "Loading violations report...";
                System.Windows.Forms.Application.DoEvents();
                // The inner try logs errors, and the outer finally resets cursor, summary and
                // status bar on every exit, including early returns.
                try {
                    try {
                        if (gridService != null) {
                            gridService.UpdateSolutionView();

                            // The summary's second argument is true while loading and false when
                            // the summary is reset in the finally block.
                            if (gridService.SolutionView() != null)
                                gridService.SolutionView().UpdateSummary("Loading violations report...", true);
                        }

                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                        if (this.IsCancelled)
                            return;

                        RulesCollection violations;
                        DeserializeViolationReport(path, out violations);
                        System.Windows.Forms.Application.DoEvents();

                        if (this.IsCancelled)
                            return;

                        // The entry conditions are checked again after the read because DoEvents
                        // during deserialization lets an analysis start or rules arrive; in that
                        // case the report just read is discarded rather than merged in.
                        if (analyzeService.SkipProjectLoading)
                            return;

                        if (analyzeService.IsAnalyzing)
                            return;

                        if (analyzeCommand.IsRunning)
                            return;

                        if (gridService != null) {
                            if (gridService.CurrentSolutionRules() != null)
                                if (gridService.CurrentSolutionRules().Count > 0)
                                    return;
                        }

                        // A null result, from an empty file, a missing ViolationsReport element or
                        // a swallowed read error, leaves the grid untouched.
                        if (violations != null) {
                            if (!analyzeService.SkipProjectLoading) {
                                if (gridService != null) {
                                    TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(
                                        "Deserializing active violations: " +
                                        (violations == null ? "0" : violations.Count.ToString()));
                                    gridService.SetRules(violations, true);

                                    if (this.IsCancelled)
                                        return;

                                    // OnViolationsSet with a null result only notifies the grid
                                    // and resets the command state; the current view is cleared
                                    // afterwards so it is rebuilt from the new rules.
                                    this.OnViolationsSet(null);
                                    gridService.ClearCurrentView();
                                }
                            }

                            gridService.IsRefreshSuppressed = false;
                        }
                    } catch (System.Exception ex) {
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("CRDataLoader->LoadViolationReport: ", ex);
                    }
                } finally {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                    if (gridService != null) {
                        if (gridService.SolutionView() != null)
                            gridService.SolutionView().UpdateSummary(null, false);
                    }

                    statusBar.Message = string.Empty;
                    System.Windows.Forms.Application.DoEvents();
                }
            }

            // Reached after a completed read or when the file is missing; a return inside the try
            // skips this block, leaving only the summary reset done by finally.
            if (gridService != null) {
                if (gridService.SolutionView() != null) {
                    gridService.SolutionView().UpdateSummary(null, false);

                    // Walks three Parent links up from the solution view; if the tree is shaped
                    // differently the cast yields null and tab visibility is not refreshed.
                    AnalyzeFilesPanel panel =
                        gridService.SolutionView().Parent.Parent.Parent as AnalyzeFilesPanel;
                    if (panel != null)
                        panel.RefreshTabVisibility();

                    gridService.UpdateSolutionView();
                }
            }
        }

        /// <summary>
        /// Saves the violation exclude list to the specified path
        /// </summary>
        /// <param name="path">Path for exclude list xml</param>
        public void SaveExcludes(string path) {
            // Builds the five-slot array in the layout DeserializeExcludes and DeserializeBinary
            // hand back: 0 current solution rules, 1 excluded violations, 2 excluded rules, 3
            // files, 4 projects. Nothing is written when the grid service or its solution rule
            // collection is missing. After writing, refresh suppression is lifted and every view
            // is refreshed.
            ViolationViewGridService gridService = (ViolationViewGridService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null) {
                if (gridService.SolutionRuleCollection() != null) {
                    System.Collections.ICollection[] collections = new System.Collections.ICollection[5];
                    collections[0] = gridService.CurrentSolutionRules();
                    collections[1] = gridService.RulesList;
                    collections[2] = gridService.ExcludedRules;
                    collections[3] = gridService.Files;
                    collections[4] = gridService.Projects;
                    this.WriteExcludes(path, collections);
                    gridService.IsRefreshSuppressed = false;
                    gridService.RefreshAllViews();
                }
            }
        }

        /// <summary>
        /// Clears the solution view's summary text; IsCancelled calls this when it consumes a
        /// cancel request.
        /// </summary>
        private void ResetLoadingMessage() {
            ViolationViewGridService gridService = (ViolationViewGridService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService.SolutionView() != null)
                gridService.SolutionView().UpdateSummary(null, false);
        }

        /// <summary>
        /// Returns false when no command with this id is registered or it isn't an
        /// AnalyzeSolutionCommand.
        /// </summary>
        private bool IsAnalyzeCommandRunning() {
            CommandRegistryService registry =
                (CommandRegistryService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CommandRegistryService));
            uint commandId = 8707U;
            AnalyzeSolutionCommand analyzeCommand = registry.FindCommand(commandId) as AnalyzeSolutionCommand;
            if (analyzeCommand != null)
                return analyzeCommand.IsRunning;
            return false;
        }

        /// <summary>
        /// Has no effect when the command is missing. Raising the flag makes LoadViolationReport's
        /// entry check treat the analysis as running, so it stays out while exclusions load.
        /// </summary>
        private void SetAnalyzeCommandRunning(bool running) {
            CommandRegistryService registry =
                (CommandRegistryService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CommandRegistryService));
            uint commandId = 8707U;
            AnalyzeSolutionCommand analyzeCommand = registry.FindCommand(commandId) as AnalyzeSolutionCommand;
            if (analyzeCommand != null)
                analyzeCommand.IsRunning = running;
        }

        /// <summary>
        /// Completion step after violations are placed in the grid, shaped like an AsyncCallback.
        /// Given a result, its AsyncState must be the SetViolationsDelegate that was begun, and
        /// EndInvoke completes it; the callers here pass null. If EndInvoke or the notification
        /// throws, finally still resets cursor, command state and view, the exception propagates,
        /// and the tab-layout refresh below is skipped.
        /// </summary>
        private void OnViolationsSet(System.IAsyncResult result) {
            ViolationViewGridService gridService = (ViolationViewGridService) TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            try {
                if (result != null) {
                    SetViolationsDelegate setViolations = (SetViolationsDelegate) result.AsyncState;
                    setViolations.EndInvoke(result);
                }

                if (gridService != null) {
                    gridService.NotifySolutionChanged();
                    gridService.IsRefreshSuppressed = false;
                }
            } finally {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                if (this.IsAnalyzeCommandRunning())
                    this.SetAnalyzeCommandRunning(false);

                if (gridService != null)
                    gridService.UpdateSolutionView();
            }

            // Errors from the Parent walk or the layout refresh are caught and ignored, so they
            // never leave this method.
            try {
                if (gridService != null) {
                    if (gridService.CurrentView() != null) {
                        AnalyzeFilesPanel panel =
                            gridService.CurrentView().Parent.Parent.Parent as AnalyzeFilesPanel;
                        if (panel != null)
                            panel.RefreshTabLayout();
                    }
                }
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Reads only the ViolationsReport element of a CRData file into violations and passes over
        /// every other node. violations stays null when the file is empty, the element is absent or
        /// reading fails. Being static, it leaves analyzeList and fileFilters untouched.
        /// </summary>
        private static void DeserializeViolationReport(string path, out RulesCollection violations) {
            violations = null;
            System.AppDomain domain = System.AppDomain.CurrentDomain;
            domain.AssemblyResolve += new System.ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
            try {
                // Extra probe paths depend on the host mode: with IsVSIX both the rules and
                // plugins directories are added, otherwise only the plugins directory.
                if (TalreLio.Core.Constants.IsVSIX) {
                    string[] additionalPaths = new string[2];
                    TalreLio.CodeItRight.RulesEngine.Services.IRuleService ruleService =
                        (TalreLio.CodeItRight.RulesEngine.Services.IRuleService) TalreLio.Core.Services.ServiceManager.Services.GetService(
                            typeof(TalreLio.CodeItRight.RulesEngine.Services.IRuleService));
                    if (ruleService != null)
                        additionalPaths[0] = ruleService.RulesDirectory;

                    TalreLio.CodeItRight.Services.PluginService pluginService = (TalreLio.CodeItRight.Services.PluginService) TalreLio.Core.Services.ServiceManager.Services.GetService(
                        typeof(TalreLio.CodeItRight.Services.PluginService));
                    if (pluginService != null)
                        additionalPaths[1] = pluginService.PluginsDirectory;

                    TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = additionalPaths;
                } else {
                    string[] env = new string[1];
                    var plugin = (TalreLio.CodeItRight.Services.PluginService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.Services.PluginService));
                    if (plugin != null)
                        env[0] = plugin.PluginsDirectory;
                    TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = env;
                }

                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(path, System.Text.Encoding.UTF8)) {
                    using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(streamReader)) {
                        reader.XmlResolver = null;
                        if (reader.EOF) {
                            reader.Read();
                            return;
                        }

                        if (!reader.IsStartElement("CRData"))
                            throw new System.FormatException();

                        // hasMore tracks whether Read still advanced; EndElement and EOF nodes are
                        // stepped over, and a matched element is consumed by its own reader before
                        // continue, so no extra Read is made for it.
                        bool hasMore = reader.Read();
                        while (hasMore) {
                            if (reader.EOF || reader.NodeType == System.Xml.XmlNodeType.EndElement)
                                hasMore &= reader.Read();
                            else {
                                if (reader.Name == "ViolationsReport") {
                                    if (string.Compare(reader.Name, "ViolationsReport", System.StringComparison.OrdinalIgnoreCase) == 0) {
                                        ViolationViewGridService gridService = (ViolationViewGridService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                                        // The count attribute written by WriteExcludes drives the
                                        // status text before and after the read; e.g. count="1"
                                        // shows "Loading 1 violation...".
                                        string count = reader.GetAttribute("count");

                                        IStatusBarService statusBar = null;
                                        if (count != null) {
                                            statusBar = (IStatusBarService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IStatusBarService));
                                            statusBar.Message = PageCacheLoader.FormatLoadingMessage(count);

                                            if (gridService != null) {
                                                if (gridService.SolutionView() != null)
                                                    gridService.SolutionView().UpdateSummary(statusBar.Message, true);
                                            }

                                            System.Windows.Forms.Application.DoEvents();
                                        }

                                        // The loop continues after this without calling Read
                                        // itself, so the loop only moves past the element if
                                        // ReadViolationReport advances the reader.
                                        violations = RulesCollection.ReadViolationReport(reader);

                                        // Without a count attribute no progress message is shown
                                        // before or after the read.
                                        if (count == null)
                                            continue;

                                        statusBar = (IStatusBarService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IStatusBarService));
                                        statusBar.Message = PageCacheLoader.FormatLoadingMessage(count);

                                        if (gridService != null) {
                                            if (gridService.SolutionView() != null)
                                                gridService.SolutionView().UpdateSummary(statusBar.Message, true);
                                        }

                                        System.Windows.Forms.Application.DoEvents();
                                        continue;
                                    }
                                }

                                // Every other node is passed one Read at a time, so the walk
                                // descends into unrelated elements instead of skipping them whole.
                                hasMore &= reader.Read();
                            }
                        }
                    }
                }
            } catch (System.Reflection.TargetInvocationException) {
                //ignore
            } catch (System.ArgumentNullException) {
                //ignore
            } catch (System.Runtime.Serialization.SerializationException serEx) {
                // Serialization errors and any other unexpected exception are logged;
                // TargetInvocation, ArgumentNull and InvalidCast exceptions are ignored without
                // logging. In every case violations keeps whatever was last assigned.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(serEx);
            } catch (System.InvalidCastException) {
                //ignore
            } catch (System.Exception ex) {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("DeserializeViolationReportXml: ", ex);
            } finally {
                // Cleanup mirrors the setup: probe paths are cleared and the resolve handler
                // removed even after an early return.
                TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = null;
                domain.AssemblyResolve -= new System.ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
            }
        }

        /// <summary>
        /// Parses CRData XML into the five-slot array. AnalyzeList gives analyzedFiles and
        /// FileFiltering replaces fileFilters. The Excluded wrapper is entered, and Projects,
        /// Files, Rules and Violations fill slots 4, 3, 2 and 1. Reaching ViolationsReport ends the
        /// parse, so slot 0 stays null. When the text isn't well-formed XML, the XmlException path
        /// reads the file as binary data through DeserializeBinary, which replaces the whole array.
        /// </summary>
        private void DeserializeExcludes(
            string path,
            out System.Collections.ICollection[] collections, out string[] analyzedFiles) {
            // Slots are allocated first, so the XML path hands back a five-element array even for
            // an empty file or a parse that stops early.
            collections = new System.Collections.ICollection[5];
            analyzedFiles = null;
            System.AppDomain domain = System.AppDomain.CurrentDomain;
            domain.AssemblyResolve += new System.ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
            try {
                string[] additionalPaths = new string[2];
                TalreLio.CodeItRight.RulesEngine.Services.IRuleService ruleService =
                    (TalreLio.CodeItRight.RulesEngine.Services.IRuleService) TalreLio.Core.Services.ServiceManager.Services.GetService(
                        typeof(TalreLio.CodeItRight.RulesEngine.Services.IRuleService));
                if (ruleService != null)
                    additionalPaths[0] = ruleService.RulesDirectory;

                TalreLio.CodeItRight.Services.PluginService pluginService = (TalreLio.CodeItRight.Services.PluginService) TalreLio.Core.Services.ServiceManager.Services.GetService(
                    typeof(TalreLio.CodeItRight.Services.PluginService));
                if (pluginService != null)
                    additionalPaths[1] = pluginService.PluginsDirectory;

                TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = additionalPaths;

                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(path, System.Text.Encoding.UTF8)) {
                    using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(streamReader)) {
                        reader.XmlResolver = null;
                        if (reader.EOF) {
                            reader.Read();
                            return;
                        }

                        if (!reader.IsStartElement("CRData"))
                            throw new System.FormatException();

                        bool hasMore = reader.Read();
                        while (hasMore) {
                            if (reader.EOF || reader.NodeType == System.Xml.XmlNodeType.EndElement)
                                hasMore &= reader.Read();
                            else {
                                if (reader.Name == "AnalyzeList") {
                                    if (string.Compare(reader.Name, "AnalyzeList", System.StringComparison.OrdinalIgnoreCase) == 0) {
                                        // The text is split on commas with empty entries removed,
                                        // e.g. "a.cs,,b.cs" gives two names. No Read follows
                                        // ReadString, so the loop resumes from wherever ReadString
                                        // leaves the reader.
                                        string list = reader.ReadString();
                                        if (!string.IsNullOrEmpty(list))
                                            analyzedFiles = list.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);

                                        continue;
                                    }
                                }

                                if (reader.Name == "FileFiltering") {
                                    if (string.Compare(reader.Name, "FileFiltering", System.StringComparison.OrdinalIgnoreCase) == 0) {
                                        PageCacheLoader.FileFilterSerializer serializer =
                                            new PageCacheLoader.FileFilterSerializer();
                                        // The serializer reads past the closing FileFiltering tag
                                        // and returns a new dictionary, so filters set through
                                        // SetProperty before the load are replaced.
                                        this.fileFilters = serializer.ReadFileFilters(reader);
                                        continue;
                                    }
                                }

                                if (reader.Name == "Excluded") {
                                    if (string.Compare(reader.Name, "Excluded", System.StringComparison.OrdinalIgnoreCase) == 0) {
                                        // Excluded is only a container; stepping into it lets its
                                        // child elements be matched by the checks that follow.
                                        reader.Read();
                                        continue;
                                    }
                                }

                                if (reader.Name == "Projects") {
                                    if (string.Compare(reader.Name, "Projects", System.StringComparison.OrdinalIgnoreCase) == 0) {
                                        ProjectCollection projects =
                                            new ProjectCollection();
                                        // Each collection reads its own element from the reader,
                                        // and the loop continues without calling Read itself.
                                        projects.Read(reader);
                                        collections[4] = projects;
                                        continue;
                                    }
                                }

                                if (reader.Name == "Files") {
                                    if (string.Compare(reader.Name, "Files", System.StringComparison.OrdinalIgnoreCase) == 0) {
                                        FileCollection files =
                                            new FileCollection();
                                        files.Read(reader);
                                        collections[3] = files;
                                        continue;
                                    }
                                }

                                if (reader.Name == "Rules") {
                                    if (string.Compare(reader.Name, "Rules", System.StringComparison.OrdinalIgnoreCase) == 0) {
                                        RulesCollection rules =
                                            new RulesCollection();

                                        rules.ReadRules(reader);

                                        collections[2] = rules;
                                        continue;
                                    }
                                }

                                if (reader.Name == "Violations") {
                                    if (string.Compare(reader.Name, "Violations", System.StringComparison.OrdinalIgnoreCase) == 0) {
                                        RulesCollection violations =
                                            new RulesCollection();

                                        violations.ReadViolations(reader);

                                        collections[1] = violations;
                                        continue;
                                    }
                                }

                                // WriteExcludes writes ViolationsReport last, so the parse stops
                                // here without reading the report payload;
                                // DeserializeViolationReport reads that part separately.
                                if (reader.Name == "ViolationsReport") {
                                    if (string.Compare(reader.Name, "ViolationsReport", System.StringComparison.OrdinalIgnoreCase) == 0)
                                        return;
                                }

                                // Any other element start is a format error. The general catch
                                // logs it, and slots filled before it stay in the array.
                                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                                    throw new System.FormatException();

                                hasMore &= reader.Read();
                            }
                        }
                    }
                }
            } catch (System.Xml.XmlException) {
                //this is old format
                IStatusBarService statusBar =
                    (IStatusBarService) TalreLio.Core.Services.ServiceManager.Services.GetService(
                        typeof(IStatusBarService));
                // Malformed XML is handled as binary-serialized data: the status bar shows a
                // loading message and DeserializeBinary replaces collections, while analyzedFiles
                // keeps any value already read.
                if (statusBar != null)
                    statusBar.Message = "Loading violations data...";

                DeserializeBinary(path, out collections);
            } catch (System.Reflection.TargetInvocationException) {
                //ignore
            } catch (System.ArgumentNullException) {
                //ignore
            } catch (System.Runtime.Serialization.SerializationException serEx) {
                // Serialization errors and any other unexpected exception are logged;
                // TargetInvocation, ArgumentNull and InvalidCast exceptions are ignored. Slots
                // filled so far are returned as they are.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(serEx);
            } catch (System.InvalidCastException) {
                //ignore
            } catch (System.Exception ex) {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("DeserializeExcludesXml: ", ex);
            } finally {
                TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = null;
                domain.AssemblyResolve -= new System.ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
            }
        }

        /// <summary>
        /// Saves the specified violation exclude list
        /// </summary>
        /// <param name="path">Path for exclude list xml</param>
        /// <param name="collections">Collections to save</param>
        private void WriteExcludes(
            string path,
            System.Collections.ICollection[] collections) {
            // Overwrites path (append is false) with UTF-8, two-space indented XML. The layout is
            // a CRData root with version 2.0 and optional reportProfile and isUserProfile
            // attributes, then optional AnalyzeList and FileFiltering, then an Excluded element
            // with projects, files, Rules and Violations, then ViolationsReport carrying a count
            // attribute and the active violations as Base64 binary.
            using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(path, false, System.Text.Encoding.UTF8)) {
                using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(streamWriter)) {
                    writer.IndentChar = ' ';
                    writer.Formatting = System.Xml.Formatting.Indented;
                    writer.Indentation = 2;
                    // The XML declaration is written as a processing instruction ahead of the root
                    // element.
                    writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

                    writer.WriteStartElement("CRData");
                    writer.WriteAttributeString("version", "2.0");

                    TalreLio.CodeItRight.RulesEngine.Services.IProfileService profileService =
                        (TalreLio.CodeItRight.RulesEngine.Services.IProfileService) TalreLio.Core.Services.ServiceManager.Services.GetService(
                            typeof(TalreLio.CodeItRight.RulesEngine.Services.IProfileService));
                    if (profileService != null) {
                        if (profileService.CurrentProfile != null) {
                            //rules profile used when analysis was executed
                            writer.WriteAttributeString("reportProfile", profileService.CurrentProfile.Name);
                            // isUserProfile is the negation of IsBuiltInProfile; ReadReportProfile
                            // reads both attributes back from the root.
                            bool isUserProfile = !profileService.CurrentProfile.IsBuiltInProfile;
                            writer.WriteAttributeString("isUserProfile", isUserProfile.ToString());
                        }
                    }

                    //files list that were analyzed
                    if (this.analyzeList != null && this.analyzeList.Length > 0) {
                        writer.WriteStartElement("AnalyzeList");
                        // Names are joined with commas, the separator DeserializeExcludes splits
                        // on when reading.
                        writer.WriteString(string.Join(",", this.analyzeList));
                        writer.WriteEndElement();
                    }

                    // The filter section is written only when at least one filter key is stored.
                    if (this.fileFilters != null) {
                        if (this.fileFilters.Count > 0) {
                            PageCacheLoader.FileFilterSerializer serializer =
                                new PageCacheLoader.FileFilterSerializer();
                            serializer.WriteFileFilters(writer, this.fileFilters);
                        }
                    }

                    // Projects and files write their own markup inside Excluded, while Rules and
                    // Violations get wrapper elements here; the boolean passed to each Write
                    // differs between the two.
                    writer.WriteStartElement("Excluded");
                    ProjectCollection projects =
                        collections[4] as ProjectCollection;
                    if (projects != null)
                        projects.Write(writer);

                    FileCollection files =
                        collections[3] as FileCollection;
                    if (files != null)
                        files.Write(writer);

                    writer.WriteStartElement("Rules");
                    RulesCollection rules =
                        collections[2] as RulesCollection;
                    if (rules != null)
                        rules.Write(writer, false);

                    writer.WriteEndElement();

                    writer.WriteStartElement("Violations");
                    RulesCollection violations =
                        collections[1] as RulesCollection;
                    if (violations != null)
                        violations.Write(writer, true);

                    writer.WriteEndElement();

                    // Closes Excluded; ViolationsReport follows as a sibling, where
                    // DeserializeExcludes stops reading.
                    writer.WriteEndElement();

                    writer.WriteStartElement("ViolationsReport");
                    // The count is written even without a payload: SerializeToBytes returns null
                    // for an empty collection, which leaves an empty ViolationsReport element with
                    // count="0".
                    writer.WriteAttributeString("count", collections[0].Count.ToString());
                    byte[] data = SerializeToBytes(collections[0]);
                    if (data != null && data.Length > 0)
                        writer.WriteBase64(data, 0, data.Length);

                    writer.WriteEndElement();

                    // Closes the CRData root; the using blocks then flush and close the writer and
                    // the file.
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Returns null for an empty RulesCollection, FileCollection or ProjectCollection, so empty
        /// data writes no payload; otherwise it returns the BinaryFormatter bytes of the whole
        /// collection. ArgumentNull and serialization failures also yield null, and the latter are
        /// logged.
        /// </summary>
        private static byte[] SerializeToBytes(object collection) {
            try {
                RulesCollection rules =
                    collection as RulesCollection;
                if (rules != null)
                    if (rules.Count == 0)
                        return null;

                FileCollection files =
                    collection as FileCollection;
                if (files != null)
                    if (files.Count == 0)
                        return null;

                ProjectCollection projects =
                    collection as ProjectCollection;
                if (projects != null)
                    if (projects.Count == 0)
                        return null;

                using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
                    System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    formatter.Serialize(stream, collection);

                    return stream.ToArray();
                }
            } catch (System.ArgumentNullException) {
                //ignore
            } catch (System.Runtime.Serialization.SerializationException serEx) {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(serEx);
            }

            return null;
        }

        /// <summary>
        /// Reads the whole file as one BinaryFormatter graph that must be an ICollection array;
        /// collections stays null on any failure. Only the plugins directory is added to the probe
        /// paths here.
        /// </summary>
        private static void DeserializeBinary(string path, out System.Collections.ICollection[] collections) {
            System.IO.Stream stream = null;
            collections = null;

            TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("Deserializing violations from the file: \"" + path + "\"");

            System.AppDomain domain = System.AppDomain.CurrentDomain;
            domain.AssemblyResolve += new System.ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
            try {
                string[] additionalPaths = new string[1];
                TalreLio.CodeItRight.Services.PluginService pluginService = (TalreLio.CodeItRight.Services.PluginService) TalreLio.Core.Services.ServiceManager.Services.GetService(
                    typeof(TalreLio.CodeItRight.Services.PluginService));
                if (pluginService != null)
                    additionalPaths[0] = pluginService.PluginsDirectory;

                TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = additionalPaths;

                // The handle comes from FileUtilityService with read access and read sharing; the
                // FileStream around it uses a 4096-byte buffer and synchronous I/O and is closed
                // in finally.
                Microsoft.Win32.SafeHandles.SafeFileHandle handle = TalreLio.Core.Services.FileUtilityService.GetFileHandle(path,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read,
                    System.IO.FileShare.Read);

                stream = new System.IO.FileStream(handle, System.IO.FileAccess.Read, 4096, false);
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder from RulesCollection decides which types the serialized type names in
                // the stream bind to during deserialization.
                formatter.Binder = new RulesCollection.ViolationTypeBinder();
                // If the graph isn't an ICollection array, the cast throws InvalidCastException,
                // which is swallowed and leaves collections null.
                collections = (System.Collections.ICollection[]) formatter.Deserialize(stream);
            } catch (System.Reflection.TargetInvocationException) {
                //ignore
            } catch (System.ArgumentNullException) {
                //ignore
            } catch (System.Runtime.Serialization.SerializationException serEx) {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(serEx);
            } catch (System.InvalidCastException) {
                //ignore
            } catch (System.Exception ex) {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("Deserialize: ", ex);
            } finally {
                if (stream != null)
                    stream.Close();

                TalreLio.Core.Utils.AssemblyLoader.Instance.AdditionalPathes = null;
                domain.AssemblyResolve -= new System.ResolveEventHandler(TalreLio.Core.Utils.AssemblyLoader.Instance.AssemblyResolveEventHandler);
            }
        }

        /// <summary>
        /// Turns the count attribute into status text. "1" gives "Loading 1 violation...", "25"
        /// gives "Loading 25 violations...", zero or negative values also use the plural form ("-3"
        /// gives "Loading -3 violations..."), and non-numeric text gives an empty string.
        /// </summary>
        private static string FormatLoadingMessage(string countText) {
            int count = 0;
            if (int.TryParse(countText, out count)) {
                if (count > 0) {
                    if (count == 1)
                        return string.Format(System.Globalization.CultureInfo.CurrentCulture, "Loading {0} violation...",
                            count);

                    return string.Format(System.Globalization.CultureInfo.CurrentCulture, "Loading {0} violations...", count);
                }

                return string.Format(System.Globalization.CultureInfo.CurrentCulture, "Loading {0} violations...",
                    count);
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps the filter dictionary to and from the FileFiltering element. The keys are
        /// ModifiedSinceRel paired with EnableAnalyzeFilesAfterRelDate, ModifiedSinceDate (a
        /// DateTime) paired with EnableAnalyzeFilesAfter, OpenedFiles, CheckedOutFiles, and
        /// SpecifiedFiles with SpecifiedFilesPatterns. Enabled flags are stored as the attribute
        /// strings.
        /// </summary>
        private sealed class FileFilterSerializer {
            public FileFilterSerializer() {
            }

            /// <summary>
            /// Called with the reader on the FileFiltering start tag. It reads forward to the
            /// matching end tag, moves one node past it and returns. Each key is added only once,
            /// so the first of a repeated element wins, and an unknown element start throws
            /// FormatException back to DeserializeExcludes.
            /// </summary>
            public Dictionary<string, object> ReadFileFilters(System.Xml.XmlTextReader reader) {
                Dictionary<string, object> filters = new Dictionary<string, object>();
                bool hasMore = reader.Read();
                while (hasMore) {
                    // The FileFiltering start tag is stepped over; only its end tag ends the
                    // method.
                    if (reader.Name == "FileFiltering") {
                        if (string.Compare(reader.Name, "FileFiltering", System.StringComparison.OrdinalIgnoreCase) == 0) {
                            if (reader.NodeType == System.Xml.XmlNodeType.EndElement) {
                                reader.Read();
                                return filters;
                            }
                            hasMore &= reader.Read();
                            continue;
                        }
                    }

                    if (reader.Name == "ModifiedSinceRel") {
                        if (string.Compare(reader.Name, "ModifiedSinceRel", System.StringComparison.OrdinalIgnoreCase) == 0) {
                            if (reader.NodeType == System.Xml.XmlNodeType.EndElement) {
                                hasMore &= reader.Read();
                                continue;
                            }

                            // Enabled flags are stored only when the attribute is present and
                            // non-empty, so a missing attribute leaves the key absent.
                            string enabled = reader.GetAttribute("enabled");
                            if (!string.IsNullOrEmpty(enabled)) {
                                if (!filters.ContainsKey("EnableAnalyzeFilesAfterRelDate"))
                                    filters.Add("EnableAnalyzeFilesAfterRelDate", enabled);
                            }

                            // ReadString consumes the element's text, so the loop continues
                            // without an explicit Read; an empty element stores an empty string.
                            string relative = reader.ReadString();
                            if (!filters.ContainsKey("ModifiedSinceRel"))
                                filters.Add("ModifiedSinceRel", relative);

                            continue;
                        }
                    }

                    if (reader.Name == "ModifiedSinceDate") {
                        if (string.Compare(reader.Name, "ModifiedSinceDate", System.StringComparison.OrdinalIgnoreCase) == 0) {
                            if (reader.NodeType == System.Xml.XmlNodeType.EndElement) {
                                hasMore &= reader.Read();
                                continue;
                            }

                            string enabled = reader.GetAttribute("enabled");
                            if (!string.IsNullOrEmpty(enabled)) {
                                if (!filters.ContainsKey("EnableAnalyzeFilesAfter"))
                                    filters.Add("EnableAnalyzeFilesAfter", enabled);
                            }

                            // Text that doesn't match yyyy-MM-dd stores no date key, though the
                            // enabled flag read above is kept.
                            System.DateTime date = DateTime.MinValue;
                            if (!System.DateTime.TryParseExact(reader.ReadString(), "yyyy-MM-dd",
                                System.Globalization.CultureInfo.CurrentCulture,
                                System.Globalization.DateTimeStyles.None, out date))
                                continue;

                            if (!filters.ContainsKey("ModifiedSinceDate"))
                                filters.Add("ModifiedSinceDate", date);

                            continue;
                        }
                    }

                    if (reader.Name == "OpenedFiles") {
                        if (string.Compare(reader.Name, "OpenedFiles", System.StringComparison.OrdinalIgnoreCase) == 0) {
                            if (reader.NodeType == System.Xml.XmlNodeType.EndElement) {
                                hasMore &= reader.Read();
                                continue;
                            }

                            string enabled = reader.GetAttribute("enabled");
                            if (!string.IsNullOrEmpty(enabled)) {
                                if (!filters.ContainsKey("OpenedFiles"))
                                    filters.Add("OpenedFiles", enabled);
                            }

                            // These elements carry only attributes, so one Read moves past the
                            // start tag.
                            hasMore &= reader.Read();
                            continue;
                        }
                    }

                    if (reader.Name == "CheckedOutFiles") {
                        if (string.Compare(reader.Name, "CheckedOutFiles", System.StringComparison.OrdinalIgnoreCase) == 0) {
                            if (reader.NodeType == System.Xml.XmlNodeType.EndElement) {
                                hasMore &= reader.Read();
                                continue;
                            }

                            string enabled = reader.GetAttribute("enabled");
                            if (!string.IsNullOrEmpty(enabled)) {
                                if (!filters.ContainsKey("CheckedOutFiles"))
                                    filters.Add("CheckedOutFiles", enabled);
                            }

                            hasMore &= reader.Read();
                            continue;
                        }
                    }

                    if (reader.Name == "SpecifiedFiles") {
                        if (string.Compare(reader.Name, "SpecifiedFiles", System.StringComparison.OrdinalIgnoreCase) == 0) {
                            if (reader.NodeType == System.Xml.XmlNodeType.EndElement) {
                                hasMore &= reader.Read();
                                continue;
                            }

                            string enabled = reader.GetAttribute("enabled");
                            if (!string.IsNullOrEmpty(enabled)) {
                                if (!filters.ContainsKey("SpecifiedFiles"))
                                    filters.Add("SpecifiedFiles", enabled);
                            }

                            // Patterns are kept as one raw attribute string under their own key,
                            // and only when non-empty.
                            string patterns = reader.GetAttribute("patterns");
                            if (!string.IsNullOrEmpty(patterns)) {
                                if (!filters.ContainsKey("SpecifiedFilesPatterns"))
                                    filters.Add("SpecifiedFilesPatterns", patterns);
                            }

                            hasMore &= reader.Read();
                            continue;
                        }
                    }

                    // Any element not named above is a format error that ends the whole filter
                    // read.
                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                        throw new System.FormatException();

                    hasMore &= reader.Read();
                }

                // Reached only when input ends before the closing tag; the filters read so far are
                // returned.
                return filters;
            }

            /// <summary>
            /// Writes one child element per present key. ModifiedSinceRel and ModifiedSinceDate
            /// take their enabled value from the companion key. SpecifiedFiles writes an empty
            /// patterns attribute when no patterns key exists. The date uses the yyyy-MM-dd form
            /// ReadFileFilters parses, and the stored value must be a DateTime for the cast.
            /// </summary>
            public void WriteFileFilters(System.Xml.XmlTextWriter writer, Dictionary<string, object> filters) {
                if (filters != null) {
                    writer.WriteStartElement("FileFiltering");

                    if (filters.ContainsKey("ModifiedSinceRel")) {
                        writer.WriteStartElement("ModifiedSinceRel");
                        writer.WriteAttributeString("enabled",
                            filters["EnableAnalyzeFilesAfterRelDate"].ToString());
                        // The relative value is cast to string, matching the string that
                        // ReadFileFilters stores for this key.
                        writer.WriteString((string) filters["ModifiedSinceRel"]);
                        writer.WriteEndElement();
                    }

                    if (filters.ContainsKey("ModifiedSinceDate")) {
                        writer.WriteStartElement("ModifiedSinceDate");
                        writer.WriteAttributeString("enabled",
                            filters["EnableAnalyzeFilesAfter"].ToString());
                        writer.WriteString(
                            ((System.DateTime) filters["ModifiedSinceDate"]).ToString(
                                "yyyy-MM-dd"));
                        writer.WriteEndElement();
                    }

                    if (filters.ContainsKey("OpenedFiles")) {
                        writer.WriteStartElement("OpenedFiles");
                        writer.WriteAttributeString("enabled",
                            filters["OpenedFiles"].ToString());
                        writer.WriteEndElement();
                    }

                    if (filters.ContainsKey("CheckedOutFiles")) {
                        writer.WriteStartElement("CheckedOutFiles");
                        writer.WriteAttributeString("enabled",
                            filters["CheckedOutFiles"].ToString());
                        writer.WriteEndElement();
                    }

                    if (filters.ContainsKey("SpecifiedFiles")) {
                        writer.WriteStartElement("SpecifiedFiles");
                        writer.WriteAttributeString("enabled",
                            filters["SpecifiedFiles"].ToString());
                        writer.WriteAttributeString("patterns",
                            filters.ContainsKey("SpecifiedFilesPatterns")
                                ? filters["SpecifiedFilesPatterns"].ToString()
                                : string.Empty);

                        writer.WriteEndElement();
                    }

                    // Closes FileFiltering, whose end tag ReadFileFilters waits for before
                    // returning.
                    writer.WriteEndElement();
                }
            }
        }
    }
}
