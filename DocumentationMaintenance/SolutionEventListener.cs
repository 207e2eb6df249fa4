/*
 * Listens to Visual Studio solution and solution-load events and keeps the add-in's own solution
 * model in step with the IDE. It builds that model when a solution opens, adds and removes
 * projects as they open or are removed, and tears the model down when the solution closes. A
 * single shared instance is subscribed through AdviseSolutionEvents, which also creates two
 * background workers: one runs a full background load, the other refreshes open documents. The
 * flag onBackgroundSolutionLoaderCalled and the field threadState are shared by the handlers and
 * tell callers whether a load is under way. Which path builds the model depends on
 * Constants.VersionAsInt: at 15 or more the work waits for OnAfterBackgroundSolutionLoadComplete
 * and runs on a worker, while below that OnAfterOpenSolution does it on the calling thread.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;
using Constants = TalreLio.Core.Constants;

namespace DocumentationMaintenance
{
    /// <summary>
    /// This solution events and load events class.
    /// </summary>
    internal class SolutionEventListener :
        IVsSolutionEvents, IVsSolutionLoadEvents
    {
        #region fields
        /// <summary>
        /// Set while a solution is being opened or loaded. OnBeforeOpenSolution,
        /// OpenSolutionInternal and RunBackgroundSolutionLoad raise it. It is cleared by
        /// OpenSolutionInternal's finally, by RunBackgroundSolutionLoad's finally, and by
        /// OnAfterBackgroundSolutionLoadComplete on its below-15 path or after an error.
        /// IsLoadPending and GetIsLoading report it.
        /// </summary>
        private bool onBackgroundSolutionLoaderCalled = false;
        /// <summary>
        /// Stays at its default until GetLoadState sees a solution directory or
        /// OpenSolutionInternal starts a build; OnBeforeCloseSolution sets it to Finished. Once it
        /// is not the default, GetLoadState returns it without asking the IDE again.
        /// </summary>
        private ProcessingStage threadState;
        /// <summary>
        /// Cookie from the subscription; zero means not subscribed, which UnadviseSolutionEvents
        /// uses to skip the unsubscribe and the worker teardown.
        /// </summary>
        private uint solutionEventsCookie;
        /// <summary>
        /// Created in AdviseSolutionEvents with RunBackgroundSolutionLoad as its DoWork, and
        /// started only by OnAfterBackgroundSolutionLoadComplete when VersionAsInt is 15 or more.
        /// </summary>
        private BackgroundWorker backgroundSolutionLoader = null; // runs solution background loading
        /// <summary>
        /// Its DoWork is BackgroundWorker_DoWork. Every start point checks IsBusy first, because
        /// RunWorkerAsync throws InvalidOperationException on a worker that is still running.
        /// </summary>
        private BackgroundWorker readOnlyFileChecker = null;   // refreshes open documents
        #endregion

        #region methods
        /// <summary>
        /// Private so that the static instance below is the only one; callers reach it through
        /// GetInstance.
        /// </summary>
        private SolutionEventListener() {
        }

        private static SolutionEventListener instance = new SolutionEventListener();

        /// <summary>
        /// Reports whether a solution load is still under way. When the flag is clear, it asks the
        /// IDE directly: if a solution is open with at least one project, but the project service
        /// has no current solution or that solution has no project list yet, the model has not
        /// caught up and it returns true. A missing service or a closed solution falls through to
        /// the flag, which is false on that path.
        /// </summary>
        public bool IsLoadPending()
        {
            if (!this.onBackgroundSolutionLoaderCalled) {
                // Each service lookup may return null, and any missing link ends the check so the
                // flag decides the result.
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
                    typeof(IProjectService));
                if (projectService != null) {
                    IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(
                        typeof(IPackageService));
                    if (packageService != null) {
                        IVsSolution vss = (IVsSolution)packageService.GetService(typeof(IVsSolution));
                        if (SolutionProperties.HasOpenSolution(vss)) {
                            if (SolutionProperties.GetOpenProjectCount(vss) > 0) {
                                ISolution solution = projectService.CurrentOpenSolution;
                                if ((solution == null) || (solution.Projects == null)) {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return this.onBackgroundSolutionLoaderCalled;
        }

        /// <summary>
        /// Returns the raw flag, without the IDE query that IsLoadPending adds.
        /// </summary>
        internal bool GetIsLoading() {
            return onBackgroundSolutionLoaderCalled;
        }

        public static SolutionEventListener GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Lazily moves threadState from its default to Running once the IDE reports a non-empty
        /// solution directory. If the directory is null or empty, the state stays at the default
        /// and the next call queries again. Failed HRESULTs are logged rather than thrown, so a
        /// failing query still ends in the emptiness test.
        /// </summary>
        public ProcessingStage GetLoadState(IVsSolution ivss)
        {
            object isOpen;
            string solutionDirectory;
            string solutionFile;
            string userOptsFile;
            if (this.threadState == default(ProcessingStage)) {
                int hr = ivss.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out isOpen);
                try {
                    ErrorHandler.ThrowOnFailure(hr);
                }
                catch (Exception errHr) {
                    IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                    hes.LogExceptionHandler(errHr);
                }
                hr = ivss.GetSolutionInfo(out solutionDirectory, out solutionFile, out userOptsFile);
                try {
                    ErrorHandler.ThrowOnFailure(hr);
                }
                catch (Exception errHr) {
                    UnhandledExceptionManager.LogExceptionHandler(errHr);
                }
                if (!String.IsNullOrEmpty(solutionDirectory)) {
                    this.threadState = ProcessingStage.Running;
                }
            }
            return this.threadState;
        }
        #endregion

        #region events
        /// <summary>
        /// DoWork handler of backgroundSolutionLoader, so it runs on a pool thread. It builds the
        /// model through OpenSolutionInternal and tells the project service the load is complete.
        /// Then, if spell checking, editor hints, or realtime preview outside debugging is enabled
        /// and the checker worker is idle, it refreshes open documents on this same thread by
        /// calling BackgroundWorker_DoWork directly instead of starting the other worker.
        /// </summary>
        internal void RunBackgroundSolutionLoad(object sender, DoWorkEventArgs e) {
            UnhandledExceptionManager.LogHandler("SEH BackgroundSL: starting...");

            IStatusBarService ss = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
            try {
                int hr = this.OpenSolutionInternal();

                // OpenSolutionInternal clears the flag in its finally, so it is raised again here
                // to cover AfterSolutionLoadComplete and the document refresh; the finally below
                // clears it at the end.
                onBackgroundSolutionLoaderCalled = true;

                ((IProjectService)ServiceManager.Services.GetService(typeof(IProjectService))).AfterSolutionLoadComplete();

                // Checked so that the direct call below does not overlap a refresh that
                // readOnlyFileChecker is already running.
                if (this.readOnlyFileChecker.IsBusy == false) {
                    if ((SpellCheckerService.CanSpellCheck() && SpellCheckerService.IsSpellCheckingEnabled()) ||
                        (DocumentationMaintenanceService.CanRunMaintenance() && DocumentationMaintenanceService.IsEditorHintEnabled()) ||
                        (XmlCommentService.AreServicesAvailable() && XmlCommentService.IsRealtimePreviewEnabled() &&
                         !DebuggerModeListener.GetInstance().IsDebugging())) {
                        this.BackgroundWorker_DoWork(this, e);
                    }
                }
            }
            finally {
                // Clears status bar text whether the load succeeded or threw. Exceptions are not
                // caught here; the BackgroundWorker stores them for its RunWorkerCompleted event.
                if (ss != null) {
                    ss.Message = String.Empty;
                }

                onBackgroundSolutionLoaderCalled = false;
                UnhandledExceptionManager.LogHandler("SEH BackgroundSL: finished.");
            }
        }

        /// <summary>
        /// Refreshes the documents in the running document table. It serves both as the DoWork of
        /// readOnlyFileChecker and as a direct call from RunBackgroundSolutionLoad.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            UnhandledExceptionManager.LogHandler("SEH BackgroundWorker_DoWork: starting...");

            RunningDocumentTablesEventHandler.Instance.RefreshOpenDocuments(true, false);

            UnhandledExceptionManager.LogHandler("SEH BackgroundWorker_DoWork: finished.");
        }

        /// <summary>
        /// Init and regestrry the IVsSolutionEvents service.
        /// </summary>
        /// <param name="ivss"></param>
        public void AdviseSolutionEvents(IVsSolution ivss)
        {
            UnhandledExceptionManager.LogHandler("SEH Subscribe started...");
            try {
                this.solutionEventsCookie = 0;

                // The HRESULT of this subscription is checked only after both workers exist. A
                // failure is then thrown into the catch and logged, with the workers left in
                // place.
                int hr = ivss.AdviseSolutionEvents(this, out this.solutionEventsCookie);

                this.backgroundSolutionLoader = new BackgroundWorker();
                // Neither worker supports progress or cancellation, so once started each runs its
                // handler to the end; CancelAsync would throw on them.
                this.backgroundSolutionLoader.WorkerReportsProgress = false;
                this.backgroundSolutionLoader.WorkerSupportsCancellation = false;
                this.backgroundSolutionLoader.DoWork += new DoWorkEventHandler(this.RunBackgroundSolutionLoad);

                this.readOnlyFileChecker = new BackgroundWorker();
                this.readOnlyFileChecker.WorkerReportsProgress = false;
                this.readOnlyFileChecker.WorkerSupportsCancellation = false;
                this.readOnlyFileChecker.DoWork += new DoWorkEventHandler(this.BackgroundWorker_DoWork);

                hr = ErrorHandler.ThrowOnFailure(hr);
            }
            catch (System.Exception err) {
                UnhandledExceptionManager.GenericExceptionHandler(err);
            }
            UnhandledExceptionManager.LogHandler("SEH Subscribe finish");
        }
        
        /// <summary>
        /// free events from solutin.
        /// </summary>
        /// <param name="ivss"></param>
        public void UnadviseSolutionEvents(IVsSolution ivss)
        {
            try {
                if (ivss != null) {
                    // The cookie doubles as the subscribed marker. It is zeroed right after
                    // unadvising, so a second call does nothing and the workers are torn down only
                    // once.
                    if (this.solutionEventsCookie != 0) {
                        int hr = ivss.UnadviseSolutionEvents(this.solutionEventsCookie);

                        this.solutionEventsCookie = 0;

                        if (this.backgroundSolutionLoader != null) {
                            // Removing a freshly built delegate works because delegate equality
                            // compares target and method, so this detaches the handler added in
                            // AdviseSolutionEvents.
                            this.backgroundSolutionLoader.DoWork -= new DoWorkEventHandler(this.RunBackgroundSolutionLoad);
                            this.backgroundSolutionLoader = null;
                        }

                        if (this.readOnlyFileChecker != null) {
                            this.readOnlyFileChecker.DoWork -= new DoWorkEventHandler(this.BackgroundWorker_DoWork);
                            this.readOnlyFileChecker = null;
                        }

                        // Checked last so that the cookie and workers are cleared even when
                        // unadvising failed; the failure is then logged by the catch.
                        hr = ErrorHandler.ThrowOnFailure(hr);
                    }
                }
            }
            catch (System.Exception err) {
                UnhandledExceptionManager.GenericExceptionHandler(err);
            }
        }
        
        #region IVsSolutionEvents
        /// <summary>
        /// Nothing to do once a project is loaded; projects enter the model through
        /// OnAfterOpenProject.
        /// </summary>
        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// When fRemoved is above zero, reads the project's automation object from the hierarchy
        /// root. If the lookup service has a current solution and the project's unique name can be
        /// read, removal from the model is queued asynchronously through BeginInvokeFast. A zero
        /// fRemoved leaves the model unchanged.
        /// </summary>
        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            object obj;
            if (fRemoved > 0) {
                if (pHierarchy != null) {
                    try {
                        int hr = pHierarchy.GetProperty(
                            VSConstants.VSITEMID_ROOT,
                            (int)__VSHPROPID.VSHPROPID_ExtObject,
                            out obj);
                        try {
                            // A failed property read is only logged. obj may then be null, and the
                            // as-cast below turns that into a skipped project rather than an
                            // exception.
                            ErrorHandler.ThrowOnFailure(hr);
                        }
                        catch (System.Exception err) {
                            UnhandledExceptionManager.LogHandler("OnBeforeCloseProject exception: " + err.Message);
                        }
                        EnvDTE.Project project = obj as EnvDTE.Project;
                        if (project != null) {
                            ProjectLookupService ips = (ProjectLookupService)ServiceManager.Services.GetService(
                                typeof(ProjectLookupService));
                            if (ips != null) {
                                ISolution solution = ips.CurrentOpenSolution;

                                string prName = null;
                                try {
                                    // Some project types do not implement UniqueName; prName then
                                    // stays null and the removal is skipped.
                                    prName = project.UniqueName;
                                }
                                catch (System.NotImplementedException err) {
                                    // project.Raw not supported.
                                }

                                if ((solution != null) && (prName != null)) {
                                    ServiceManager.Services.GetService(typeof(UserInterfaceInvokerService));
                                    IAsyncResult result = DelegateExtensions.BeginInvokeFast(
                                        new FastInvokeDelegate(() => {
                                            try {
                                                DeleteProject(prName);
                                            }
                                            catch (System.Exception err) {
                                                UnhandledExceptionManager.LogExceptionHandler(err);
                                            }
                                        }),
                                        null,
                                        null);
                                }
                            }
                        }
                    }
                    catch (System.Exception err) {
                        UnhandledExceptionManager.GenericExceptionHandler(err);
                    }
                }
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Sets the stage to Finished first so GetLoadState stops reporting Running. It then closes
        /// the model and detaches the SolutionClosed handler in two separate try blocks, so a
        /// failure while closing still lets the unsubscribe run.
        /// </summary>
        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            this.threadState = ProcessingStage.Finished;
            // GhostDoc should close ASAP on close solution. 
            // Some services can do some code model parse processing that blocks the background 
            // thread on close solution event that is very bad.

            try {
                IProjectService ps = (IProjectService)ServiceManager.Services.GetService(
                    typeof(IProjectService));
                if (ps != null) {
                    ps.CloseSolution();
                }
            }
            catch (System.Exception ex) {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            try {
                IProjectService ips = (IProjectService)ServiceManager.Services.GetService(
                    typeof(IProjectService));
                if (ips != null) {
                    // Detaches the handler that OpenSolutionInternal attached when it opened the
                    // model; removal matches it by the same static method.
                    ips.SolutionClosed -= new SolutionEventHandler(CurrentOpenSolution_SolutionClosed);
                }
            }
            catch (System.Exception ex) {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Like the other query handlers here, it leaves pfCancel untouched and returns S_OK, so
        /// this listener never vetoes an unload or close.
        /// </summary>
        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Adds a newly opened project to the model. A null hierarchy, a failed property read, an
        /// object that is not an EnvDTE.Project, or a missing lookup service ends the handler with
        /// S_OK. If no model exists yet and fAdded is 1, OnAfterOpenSolution is called to build
        /// one. The local solution is not read again, so on that path the project is added in this
        /// call only if a model already existed.
        /// </summary>
        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            object obj;
            try {
                if (pHierarchy == null)
                    return VSConstants.S_OK;

                if (pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT,
                    (int)__VSHPROPID.VSHPROPID_ExtObject,
                    out obj) != VSConstants.S_OK)
                    return VSConstants.S_OK;

                EnvDTE.Project project = obj as EnvDTE.Project;
                if (project != null) {
                    ProjectLookupService ips = (ProjectLookupService)ServiceManager.Services.GetService(
                        typeof(ProjectLookupService));
                    if (ips == null)
                        return VSConstants.S_OK;

                    ISolution solution = ips.CurrentOpenSolution;
                    if (solution == null) {
                        if (fAdded == 1) { // vs2005 opens solution asynced (parallell) after solution loaded event
                            int hr =  this.OnAfterOpenSolution(null, 1);
                        }
                        else
                            return VSConstants.S_OK;
                    }

                    if (solution != null) {
                        bool nullPointer = false;
                        // At VersionAsInt 15 or more, reading FileName serves as a probe; if it
                        // throws, the project is not added to the model.
                        if (Constants.VersionAsInt >= 15) {
                            try {
                                string str = project.FileName;
                            }
                            catch (System.Exception err) {
                                nullPointer = true;
                            }
                        }
                        if (nullPointer == false) {
                            // A non-null result from AddProject is what sets
                            // NewReferencesWereAdded; a null result leaves the reference service
                            // untouched.
                            if (solution.AddProject(project) != null) {
                                ReferenceService referenceService = (ReferenceService)ServiceManager.Services.GetService(
                                    typeof(ReferenceService));
                                if (referenceService != null) {
                                    // Instruct the reference service to cross-check
                                    // the references of all projects.
                                    referenceService.NewReferencesWereAdded = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Clears the lookup service's current solution, which lets the next OpenSolutionInternal
        /// call get past its early exit and build a new model.
        /// </summary>
        public int OnAfterCloseSolution(object pUnkReserved)
        {
            ProjectLookupService ips = (ProjectLookupService)ServiceManager.Services.GetService(
                typeof(ProjectLookupService));
            if (ips != null) {
                ips.ResetOpenSolution();
            }
            return VSConstants.S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return VSConstants.S_OK;
        }
        #endregion

        #region IVsSolutionLoadEvents
        public int OnAfterLoadProjectBatch(bool fIsBackgroundIdleBatch)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// First event of an open. It raises the load flag so that IsLoadPending and GetIsLoading
        /// report a load before any project arrives.
        /// </summary>
        public int OnBeforeOpenSolution(string pszSolutionFilename)
        {
            this.onBackgroundSolutionLoaderCalled = true;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Removes a project from the model by the unique name that OnBeforeCloseProject captured.
        /// It acts only when the model has a solution and the name resolves to a project; otherwise
        /// nothing happens.
        /// </summary>
        private static void DeleteProject(string projectName)
        {
            ISolution solution =
                ((IProjectService)ServiceManager.Services.GetService(
                    typeof(IProjectService))).CurrentOpenSolution;

            if (solution != null) {
                IProject p = solution.GetProjectByProjectFileName(projectName);
                if (p != null) {
                    solution.RemoveProject(projectName);
                }
            }
        }

        /// <summary>
        /// Attached to the project service's SolutionClosed event by OpenSolutionInternal. It
        /// clears the parser service's data when the model closes and passes any failure to the
        /// handled-exception service instead of letting it escape the event.
        /// </summary>
        private static void CurrentOpenSolution_SolutionClosed(object sender, SolutionEventArgs e) {
            try {
                IParserService ps = (IParserService)ServiceManager.Services.GetService(
                    typeof(IParserService));
                if (ps != null) {
                    ps.Clear(true);
                }
            }
            catch (System.Exception err) {
                IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(
                    typeof(IHandledExceptionService));
                hes.HandledExceptionHandler(err);
            }
        }

        /// <summary>
        /// At VersionAsInt 15 or more, it hands the whole load to backgroundSolutionLoader and
        /// returns at once. That return skips the line below that clears the flag, so
        /// RunBackgroundSolutionLoad clears it. Below 15 the model was built by
        /// OnAfterOpenSolution, so this method only signals completion (at 12 or more), starts the
        /// document refresh when a feature needs it, and then clears the flag.
        /// </summary>
        public int OnAfterBackgroundSolutionLoadComplete()
        {
            UnhandledExceptionManager.LogHandler("SEH OnAfterBackgroundSolutionLoadComplete: started...");
            try {
                if (Constants.VersionAsInt >= 15) {
                    // If the loader is still busy from an earlier event, this completion is only
                    // logged and no second load starts.
                    if (this.backgroundSolutionLoader.IsBusy == false) {
                        UnhandledExceptionManager.LogHandler("SEH Run backgroundSolutionLoader async..");
                        this.backgroundSolutionLoader.RunWorkerAsync();
                    }
                    else {
                        UnhandledExceptionManager.LogHandler("SEH Run backgroundSolutionLoader is busy.");
                    }
                    return VSConstants.S_OK;
                }
                else { 
                    if (Constants.VersionAsInt >= 12) {
                        IProjectService ps = (IProjectService)ServiceManager.Services.GetService(
                            typeof(IProjectService));
                        ps.AfterSolutionLoadComplete();
                    }
                    if (!this.readOnlyFileChecker.IsBusy) {
                        if ((SpellCheckerService.CanSpellCheck() && SpellCheckerService.IsSpellCheckingEnabled()) ||
                            (DocumentationMaintenanceService.CanRunMaintenance() && DocumentationMaintenanceService.IsEditorHintEnabled()) ||
                            (XmlCommentService.AreServicesAvailable() && XmlCommentService.IsRealtimePreviewEnabled() &&
                             !DebuggerModeListener.GetInstance().IsDebugging())) {
                            this.readOnlyFileChecker.RunWorkerAsync();
                        }
                    }
                }                
            }
            catch (System.Exception err) {
                UnhandledExceptionManager.LogExceptionHandler(
                    "OnAfterBackgroundSolutionLoadComplete ERROR:", err);
            }
            onBackgroundSolutionLoaderCalled = false;

            UnhandledExceptionManager.LogHandler("SEH OnAfterBackgroundSolutionLoadComplete: finished.");
            return VSConstants.S_OK;
        }

        /// <summary>
        /// At VersionAsInt 15 or more, opening is deferred to OnAfterBackgroundSolutionLoadComplete
        /// and this returns S_OK at once; below that it builds the model synchronously.
        /// OnAfterOpenProject also calls it with a null argument.
        /// </summary>
        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            UnhandledExceptionManager.LogHandler("SEH OnAfterOpenSolution: starting...");
            if (Constants.VersionAsInt >= 15) {
                return VSConstants.S_OK;
            }
            else {
                return this.OpenSolutionInternal();
            }
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }
        #endregion

        /// <summary>
        /// Builds the add-in's model for the IDE's current solution. It returns early, before
        /// touching the load flag, if the lookup service is missing or a model already exists.
        /// Otherwise it scans the automation projects for at least one that passes the checks
        /// below. Only after a match does it open the model, subscribe to SolutionClosed and, once
        /// the solution counts as complete, start the document refresh. Each return gives S_OK,
        /// errors are logged, and the finally clears the flag.
        /// </summary>
        internal int OpenSolutionInternal()
        {
            UnhandledExceptionManager.LogHandler("SEH OnAfterOpenSolutionInternal: starting...");

            ProjectLookupService projectService = (ProjectLookupService)ServiceManager.Services.GetService(
                typeof(ProjectLookupService));
            if ((projectService == null) || (projectService.CurrentOpenSolution != null)) {
                UnhandledExceptionManager.LogHandler("SEH OnAfterOpenSolutionInternal: exit due to solution exists.");
                return VSConstants.S_OK;
            }            
            this.onBackgroundSolutionLoaderCalled = true;
            this.threadState = ProcessingStage.Running;

            try {
                // Becomes true once any project passes one of the checks below. The loop breaks at
                // the first match; if nothing matches, the method returns before opening the
                // model.
                Boolean unloadedCSharp8_OR_VisBas8_ProjectInSolution = false;

                // Read actual solution.
                IAmbienceAddInService ambService = (IAmbienceAddInService)ServiceManager.Services.GetService(
                    typeof(IAmbienceAddInService));
                // This return still runs the finally below, so the flag raised above is cleared.
                if (ambService == null)
                    return VSConstants.S_OK;
                EnvDTE.Solution dteSolution = DTEWrapper.GetSolution(ambService.ApplicationObject);

                if (dteSolution != null) {
                    if (dteSolution.Projects != null) {
                        // Reading Count can throw. The empty catch leaves the count at 0, which
                        // skips the scan and therefore the open.
                        int studiVer=0;
                        try
                        {
                            studiVer = dteSolution.Projects.Count;
                        }
                        catch (System.Exception err)
                        {
                        }

                        if (studiVer > 0) {
                            EnvDTE.Projects prjs = dteSolution.Projects;
                            if (prjs != null) {
                                if (prjs.Count > 0) {
                                    // Get the enumerator, which may be null.
                                    IEnumerator e = null;
                                    try {
                                        e = prjs.GetEnumerator();
                                    }
                                    catch (System.NullReferenceException nre) {
                                        // Do nothing, since newer versions COM may crash here.
                                    }
                                    catch (System.Exception err) {
                                        UnhandledExceptionManager.LogExceptionHandler(err);
                                    }
                                    // Iterate through the enumerator list if one exists.      
                                    if (e != null) {
                                        try {
                                            while (e.MoveNext()) {
                                                // Entries that are not EnvDTE.Project are skipped
                                                // without changing the result.
                                                EnvDTE.Project proj = (e.Current as EnvDTE.Project);
                                                if (proj != null) {
                                                    bool deferred = false;
                                                    deferred = LSLUtility.IsInDeferredState(proj);

                                                    // The project NULL can turn out on unloaded project or some other project type like web site.
                                                    object prjUnloaded = null;
                                                    try {
                                                        prjUnloaded = proj.Object;
                                                    }
                                                    catch (System.NotImplementedException err) {
                                                        // Do nothing, project.Object not supported.
                                                    }
                                                    catch (System.NullReferenceException err) {
                                                    }

                                                    // A project whose Object is null is examined only
                                                    // when it is in the deferred state; a deferred
                                                    // project is identified by Name, any other by
                                                    // UniqueName.
                                                    if ((prjUnloaded != null) || deferred) {
                                                        string pName = null;
                                                        try {
                                                            pName = deferred? proj.Name: proj.UniqueName;
                                                            if (!String.IsNullOrEmpty(pName)) {
                                                                string lang = String.Empty;
                                                                try {
                                                                    lang = Path.GetExtension(pName).ToUpper(CultureInfo.InvariantCulture);
                                                                }
                                                                catch (System.Exception err) {
                                                                }
                                                                // Example: a name of Db.sqlproj gives .SQLPROJ here
                                                                // and, not being rooted, is replaced by
                                                                // proj.FullName, so the later directory check sees
                                                                // the full path.
                                                                if (String.Equals(lang, ".SQLPROJ")) {
                                                                    if (!Path.IsPathRooted(pName)) {
                                                                        pName = proj.FullName;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (System.NotImplementedException err) {
                                                            // Do nothing, project.GetUniqueName not supported.
                                                        }

                                                        try {
                                                            // Example: Lib\Lib.csproj gives the extension
                                                            // .CSPROJ and matches. When pName is null,
                                                            // Path.GetExtension returns null and ToUpper throws,
                                                            // which the empty catch absorbs, so the later checks
                                                            // decide.
                                                            string extension = Path.GetExtension(pName).ToUpper(CultureInfo.InvariantCulture);
                                                            if ((extension.EndsWith(".VBPROJ") == true) ||
                                                                (extension.EndsWith(".CSPROJ") == true) ||
                                                                (extension.EndsWith(".VCPROJ") == true) ||
                                                                (extension.EndsWith(".VCXPROJ") == true) ||
                                                                (extension.EndsWith(".SQLPROJ") == true) ||
                                                                (extension.EndsWith(".KPROJ") == true) ||
                                                                (extension.EndsWith(".XPROJ") == true)) {
                                                                unloadedCSharp8_OR_VisBas8_ProjectInSolution = true;
                                                                break;
                                                            }
                                                        }
                                                        catch (System.Exception err) {
                                                        }

                                                        try {
                                                            // For this kind a match needs at least one project
                                                            // item; an empty one falls through to the name
                                                            // checks below.
                                                            if (String.Equals(proj.Kind,
                                                                "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")) {	  // Solution folder.
                                                                try {
                                                                    EnvDTE.ProjectItems prItems = proj.ProjectItems;

                                                                    if (proj.ProjectItems != null) {
                                                                        if (proj.ProjectItems.Count > 0) {
                                                                            unloadedCSharp8_OR_VisBas8_ProjectInSolution = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                catch (System.Exception err) {
                                                                    // do nothing
                                                                }
                                                            }
                                                        }
                                                        catch (System.Exception err) {
                                                            UnhandledExceptionManager.LogExceptionHandler(err);
                                                        }

                                                        // Last checks on the name. An existing directory
                                                        // matches, and so does a name whose lowercase form
                                                        // starts with one of the three schemes, whatever its
                                                        // original case.
                                                        if ((unloadedCSharp8_OR_VisBas8_ProjectInSolution == false) && (pName != null)) {
                                                            if (Directory.Exists(pName) == true) {
                                                                unloadedCSharp8_OR_VisBas8_ProjectInSolution = true;
                                                                break;
                                                            }
                                                            if ((pName.ToLower(CultureInfo.InvariantCulture).StartsWith("http://") == true) ||
                                                                (pName.ToLower(CultureInfo.InvariantCulture).StartsWith("https://") == true) ||
                                                                (pName.ToLower(CultureInfo.InvariantCulture).StartsWith("ftp://") == true)) {
                                                                unloadedCSharp8_OR_VisBas8_ProjectInSolution = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }   // while (e.MoveNext())
                                        }
                                        catch (System.Exception err) {
                                            UnhandledExceptionManager.GenericExceptionHandler(err);
                                        }
                                    } // if (e!= null)                                    
                                }
                            }
                        }
                    }
                }

                // With no match, nothing is opened and threadState stays Running; the finally
                // still clears the flag.
                if (unloadedCSharp8_OR_VisBas8_ProjectInSolution == false) {
                    return VSConstants.S_OK;
                }

                // Checked again because the scan ran after the first check. SolutionClosed is
                // subscribed only when this call opens the model, which pairs with the unsubscribe
                // in OnBeforeCloseSolution.
                if (projectService.CurrentOpenSolution == null) {
                    UnhandledExceptionManager.LogHandler("Opening solution - " + 
                        dteSolution.FullName + 
                        ", projects = " + 
                        dteSolution.Projects.Count.ToString(CultureInfo.InvariantCulture));
                    projectService.OpenSolution(dteSolution, false);
                    if (projectService.CurrentOpenSolution != null) {
                        if (projectService.CurrentOpenSolution.Projects != null) {
                            UnhandledExceptionManager.LogHandler("Solution opened - " + 
                                projectService.CurrentOpenSolution.Name + 
                                ", projects = " + 
                                projectService.CurrentOpenSolution.Projects.Count.ToString(CultureInfo.InvariantCulture) + 
                                ", Size = " + 
                                projectService.CurrentOpenSolution.Size.ToString(CultureInfo.InvariantCulture) + 
                                " bytes");
                        }
                    }

                    projectService.SolutionClosed += 
                        new SolutionEventHandler(
                        CurrentOpenSolution_SolutionClosed);
                }

                // True when Constants.Version is one of the two listed strings. For any other
                // version the IDE is asked whether the solution is fully loaded, and a true answer
                // sets it as well. Only then can the refresh below start.
                bool ver11or12 = String.Equals(Constants.Version, "8.0") ||
                       String.Equals(Constants.Version, "9.0");

                if (ver11or12 == false) {   // VS2008 and VS2005 dont have yet complete solution state
                    IPackageService ips = (IPackageService)ServiceManager.Services.GetService(
                        typeof(IPackageService));
                    if (ips != null) {
                        IVsSolution vss = (IVsSolution)ips.GetService(typeof(IVsSolution));
                        if (vss != null) {
                            try {
                                object complete;
                                // A failing HRESULT, or a value that does not unbox to bool,
                                // throws into the catch, which logs it and leaves the refresh off.
                                int hr = ErrorHandler.ThrowOnFailure(
                                    vss.GetProperty((int)__VSPROPID4.VSPROPID_IsSolutionFullyLoaded, out complete));
                                if ((bool)complete == true) {
                                    UnhandledExceptionManager.LogHandler(
                                        "OnAfterOpenSolution: isSolutionLoaded: true");
                                    ver11or12 = true;
                                }
                            }
                            catch (Exception err) {
                                UnhandledExceptionManager.LogExceptionHandler("OnAfterOpenSolution: ", err);
                            }
                        }
                    }
                }

                if (ver11or12 == true) {
                    // Same feature test as the other two start points: spell checking, editor
                    // hints, or realtime preview while not debugging. With none of these on, open
                    // documents are not refreshed.
                    if (this.readOnlyFileChecker.IsBusy == false) {
                        if ((SpellCheckerService.CanSpellCheck() && SpellCheckerService.IsSpellCheckingEnabled()) ||
                            (DocumentationMaintenanceService.CanRunMaintenance() && DocumentationMaintenanceService.IsEditorHintEnabled()) ||
                            (XmlCommentService.AreServicesAvailable() && XmlCommentService.IsRealtimePreviewEnabled() &&
                             !DebuggerModeListener.GetInstance().IsDebugging())) {
                                UnhandledExceptionManager.LogHandler(
                                    "OnAfterOpenSolution: loading solution references...");
                            this.readOnlyFileChecker.RunWorkerAsync();
                        }
                    }
                }
            }
            catch (System.Exception err) {
                UnhandledExceptionManager.GenericExceptionHandler(err);
            }
            finally {
                this.onBackgroundSolutionLoaderCalled = false;
            }

            return VSConstants.S_OK;
        }
        #endregion

        #region IVsSolutionEvents and IVsSolutionLoadEvents
        /// <summary>
        /// Called to query about the background load of a batch of projects.
        /// </summary>
        /// <param name="pfShouldDelayLoadToNextIdle">true if the delay load of batch of projects to next idle period should happen.</param>
        /// <returns></returns>
        public int OnQueryBackgroundLoadProjectBatch(
            out bool pfShouldDelayLoadToNextIdle)
        {
            // Never asks the IDE to postpone a project batch to the next idle period.
            pfShouldDelayLoadToNextIdle = false;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Occurs before a batch of projects is loaded.
        /// </summary>
        /// <param name="fIsBackgroundIdleBatch">true if the batch is scheduled for background loading.</param>
        /// <returns></returns>
        public int OnBeforeLoadProjectBatch(bool fIsBackgroundIdleBatch)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Occurs before a background solution has finished loading.
        /// </summary>
        /// <returns></returns>
        public int OnBeforeBackgroundSolutionLoadBegins()
        {
            return VSConstants.S_OK;
        }
        #endregion

        /// <summary>
        /// Helpers that each read one solution property. A failing HRESULT is logged through the
        /// handled-exception service instead of thrown, and the out value is then cast to the
        /// expected type as it came back.
        /// </summary>
        private class SolutionProperties
        {
            private SolutionProperties() {
            }

            /// <summary>
            /// Used by IsLoadPending, which needs a count above zero before it compares the IDE
            /// with the model.
            /// </summary>
            public static int GetOpenProjectCount(IVsSolution ivss) {
                object para;
                int hr = ivss.GetProperty((int)__VSPROPID.VSPROPID_ProjectCount, out para);
                try {
                    hr = ErrorHandler.ThrowOnFailure(hr);
                }
                catch (Exception errHr) {
                    IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                    hes.LogExceptionHandler(errHr);
                }
                return (int)para;
            }

            /// <summary>
            /// First test in IsLoadPending; when it is false, IsLoadPending falls back to the flag.
            /// </summary>
            public static bool HasOpenSolution(IVsSolution ivss)
            {
                object para;
                int hr = ivss.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out para);
                try {
                    hr = ErrorHandler.ThrowOnFailure(hr);
                }
                catch (Exception errHr) {
                    IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                    hes.LogExceptionHandler(errHr);
                }
                return (bool)para;
            }

            /// <summary>
            /// Returns the solution's base name property cast to string.
            /// </summary>
            public static string GetSolutionFileName(IVsSolution ivss)
            {
                object para;
                int hr = ivss.GetProperty((int)__VSPROPID.VSPROPID_SolutionBaseName, out para);
                try {
                    hr = ErrorHandler.ThrowOnFailure(hr);
                }
                catch (Exception errHr) {
                    IHandledExceptionService hes = (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                    hes.LogExceptionHandler(errHr);
                }
                return (string)para;
            }
        }
    }
}
