/*
 * Mirrors the IDE's solution and project events into the add-in's project service by implementing
 * IVsSolutionEvents. It opens the add-in's solution model once a supported project is found, adds
 * and removes projects as they open and close, and clears dependent services when the solution
 * closes. The single shared instance comes from GetInstance, and SubscribeSolutionEvents must run
 * first so that the advise cookie and both BackgroundWorker objects exist;
 * UnsubscribeSolutionEvents releases them. OpenSolutionInternal is reached from
 * OnAfterOpenSolution, from OnAfterOpenProject when no solution model exists yet, and from the
 * second worker, which then loads references through OnDoWork. The solutionLoadInProcess flag
 * those paths set is what IsSolutionUnavailable and IsLoadingSolution report.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;

using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

using Constants = TalreLio.Core.Constants;

namespace Analysis
{
    /// <summary>
    /// Every IVsSolutionEvents callback here returns S_OK on all paths, including after caught
    /// exceptions, and the query callbacks never write pfCancel. The IDE therefore never sees a
    /// failure from this listener and is never asked to stop closing or unloading.
    /// </summary>
    internal sealed class SolutionEventsListener : IVsSolutionEvents
    {
        /// <summary>
        /// Property id passed to IVsSolution.GetProperty in CheckSolutionState; only the returned
        /// HRESULT is checked there, and the property value itself is discarded.
        /// </summary>
        private const int SolutionStatePropertyId = -8005;

        /// <summary>
        /// Set only while OpenSolutionInternal runs, or while BackgroundWorker2_DoWork runs after
        /// its call to OpenSolutionInternal. Both places clear it in a finally block, so an
        /// exception cannot leave it set.
        /// </summary>
        private bool solutionLoadInProcess = false;

        /// <summary>
        /// The default value means the phase has not been determined yet. CheckSolutionState and
        /// OpenSolutionInternal set Middle, and OnBeforeCloseSolution sets End. Once the value is
        /// non-default, CheckSolutionState returns it without asking the IDE again.
        /// </summary>
        private Phase phase;

        /// <summary>
        /// Written by AdviseSolutionEvents; zero stands for not subscribed, and
        /// UnsubscribeSolutionEvents does nothing while it is zero.
        /// </summary>
        private uint dwSolutionCookie;

        /// <summary>
        /// Runs OnDoWork. OpenSolutionInternal starts it for two version values, and
        /// BackgroundWorker2_DoWork checks its IsBusy before calling OnDoWork directly.
        /// </summary>
        private BackgroundWorker backgroundWorker = null;
        /// <summary>
        /// Runs BackgroundWorker2_DoWork; it is created and detached together with
        /// backgroundWorker.
        /// </summary>
        private BackgroundWorker worker2 = null;

        /// <summary>
        /// Created eagerly; with the constructor private, GetInstance always hands out this one
        /// object.
        /// </summary>
        private static SolutionEventsListener instance = new SolutionEventsListener();

        private SolutionEventsListener()
        {
        }

        /// <summary>
        /// Returns true while a solution is loading or when no solution is available.
        /// </summary>
        public bool IsSolutionUnavailable()
        {
            // When no load is in progress, the project service decides. With no project service
            // registered, execution falls through and returns the flag, which is false here, so
            // the solution counts as available.
            if (!this.solutionLoadInProcess)
            {
                var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                if (projectService != null) {
                    var sln = projectService.CurrentOpenSolution;
                    // A solution model whose Projects collection is null counts as unavailable,
                    // the same as having no model at all.
                    return (sln == null || sln.Projects == null);
                }
            }

            // Reached either while loading (returns true) or when no project service exists
            // (returns false).
            return this.solutionLoadInProcess;
        }

        /// <summary>Returns true while a solution is being loaded.</summary>
        internal bool IsLoadingSolution()
        {
            // Unlike IsSolutionUnavailable, this reports only the flag and never consults the
            // project service.
            return this.solutionLoadInProcess;
        }

        /// <summary>Gets the single <see cref="SolutionEventsListener" />.</summary>
        /// <returns>The single <see cref="SolutionEventsListener" />.</returns>
        public static SolutionEventsListener GetInstance()
        {
            return instance;
        }

        /// <summary>Determines the loading phase of the specified solution.</summary>
        /// <param name="solution">The solution.</param>
        public Phase CheckSolutionState(IVsSolution solution)
        {
            // The IDE is queried only while phase is still default; after that the cached phase is
            // returned.
            if (this.phase == default(Phase))
            {
                object value;
                var hr = solution.GetProperty(SolutionStatePropertyId, out value);
                try
                {
                    // A failing HRESULT is sent to the handled-exception service rather than
                    // escaping, so the method always goes on to GetSolutionInfo.
                    NativeMethods.ThrowIfFailed(hr);
                }
                catch (Exception ex)
                {
                    var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    hes.LogExceptionHandler(ex);
                }

                string solutionDirectory;
                string solutionFile;
                string userOptionsFile;
                hr = solution.GetSolutionInfo(out solutionDirectory, out solutionFile, out userOptionsFile);
                try
                {
                    NativeMethods.ThrowIfFailed(hr);
                }
                catch (Exception ex)
                {
                    var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    hes.LogExceptionHandler(ex);
                }

                // A non-empty solution directory moves phase to Middle. With a null or empty
                // directory phase stays default, so the next call queries the IDE again.
                if (!string.IsNullOrEmpty(solutionDirectory))
                {
                    this.phase = Phase.Middle;
                }
            }

            return this.phase;
        }

        /// <summary>Subscribes the current instance to the specified solution.</summary>
        /// <param name="solution">The solution.</param>
        public void SubscribeSolutionEvents(IVsSolution solution)
        {
            UnhandledExceptionManager.LogHandler("SEH Subscribe started...");

            try
            {
                // Cleared first; AdviseSolutionEvents then writes the new cookie directly into the
                // field through the out parameter.
                this.dwSolutionCookie = 0;

                // The HRESULT is checked only at the end, after both workers exist. The workers
                // are therefore created even when advising fails, and the failure goes to
                // GenericExceptionHandler without leaving this method.
                var hr = solution.AdviseSolutionEvents(this, out this.dwSolutionCookie);

                // Neither worker reports progress or supports cancellation; each only runs its
                // DoWork handler.
                this.backgroundWorker = new BackgroundWorker();
                this.backgroundWorker.WorkerReportsProgress = false;
                this.backgroundWorker.WorkerSupportsCancellation = false;
                this.backgroundWorker.DoWork += new DoWorkEventHandler(OnDoWork);

                this.worker2 = new BackgroundWorker();
                this.worker2.WorkerReportsProgress = false;
                this.worker2.WorkerSupportsCancellation = false;
                this.worker2.DoWork += new DoWorkEventHandler(BackgroundWorker2_DoWork);

                NativeMethods.ThrowIfFailed(hr);
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            UnhandledExceptionManager.LogHandler("SEH Subscribe finish");
        }

        /// <summary>Unsubscribes the current instance from the specified solution.</summary>
        /// <param name="solution">The solution.</param>
        public void UnsubscribeSolutionEvents(IVsSolution solution)
        {
            try
            {
                // Nothing happens unless a solution is given and a cookie is held. A second call,
                // or a call made before subscribing, is therefore a no-op.
                if (solution != null)
                {
                    if (this.dwSolutionCookie != 0)
                    {
                        // The HRESULT is checked last, so a failed unadvise still clears the
                        // cookie and releases both workers.
                        var hr = solution.UnadviseSolutionEvents(this.dwSolutionCookie);

                        this.dwSolutionCookie = 0;

                        if (this.backgroundWorker != null)
                        {
                            // A new delegate for the same instance method compares equal to the
                            // one added in SubscribeSolutionEvents, so this removal detaches that
                            // earlier subscription.
                            this.backgroundWorker.DoWork -= new DoWorkEventHandler(OnDoWork);
                            this.backgroundWorker = null;
                        }

                        if (this.worker2 != null)
                        {
                            this.worker2.DoWork -= new DoWorkEventHandler(BackgroundWorker2_DoWork);
                            this.worker2 = null;
                        }

                        NativeMethods.ThrowIfFailed(hr);
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            // Only runs for a non-zero, positive fRemoved; other closes of a project fall straight
            // through to S_OK.
            if (fRemoved > 0)
            {
                try
                {
                    object extObject;
                    // Reads the automation object at the hierarchy root. A failure is only logged,
                    // and the as-cast below then skips anything that is not a Project.
                    var hr = pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);
                    try
                    {
                        NativeMethods.ThrowIfFailed(hr);
                    }
                    catch (Exception ex)
                    {
                        var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        hes.LogHandler("OnBeforeCloseProject exception: " + ex.Message);
                    }

                    var project = extObject as Project;
                    if (project != null)
                    {
                        var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                        if (projectService != null)
                        {
                            var sln = projectService.CurrentOpenSolution;

                            string projectFileName = null;
                            try
                            {
                                // Some projects throw NotImplementedException for UniqueName. The
                                // name then stays null, which skips the removal, but the worker
                                // pool below is still shut down.
                                projectFileName = project.UniqueName;
                            }
                            catch (NotImplementedException)
                            {
                            }

                            if (sln != null && projectFileName != null)
                            {
                                // Captures projectFileName and logs its own exceptions, so a
                                // failure in RemoveProjectFromSolution is reported wherever
                                // BeginInvokeFast runs the delegate.
                                FastInvokeDelegate removeProject = () =>
                                {
                                    try
                                    {
                                        RemoveProjectFromSolution(projectFileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        UnhandledExceptionManager.LogExceptionHandler(ex);
                                    }
                                };

                                removeProject.BeginInvokeFast(null, null);
                            }

                            // Runs for every removed Project whenever a project service exists,
                            // whether or not a solution model or unique name was found.
                            InstantReviewWorkersPool.Instance.Shutdown();
                        }
                    }
                }
                catch (Exception ex)
                {
                    var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    hes.HandledExceptionHandler(ex);
                }
            }

            return VSConstants.S_OK;
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            // Phase and the worker pool are handled before any lookup, so they change even if
            // every later cleanup fails.
            this.phase = Phase.End;
            InstantReviewWorkersPool.Instance.Shutdown();

            // Each cleanup has its own try block, so one failure does not skip the rest. The order
            // is: close the model, detach OnSolutionClosed, clear output, clear markers.
            try
            {
                var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                if (projectService != null)
                {
                    // CloseSolution runs before OnSolutionClosed is detached, so if closing raises
                    // SolutionClosed, the handler still runs and clears parser data.
                    projectService.CloseSolution();
                }
            }
            catch (Exception ex)
            {
                var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.HandledExceptionHandler(ex);
            }

            try
            {
                var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                if (projectService != null)
                {
                    // Matches the += in OpenSolutionInternal. OnSolutionClosed is static, so the
                    // new delegate compares equal and removes the attached one.
                    projectService.SolutionClosed -= new SolutionEventHandler(OnSolutionClosed);
                }
            }
            catch (Exception ex)
            {
                var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.HandledExceptionHandler(ex);
            }

            try
            {
                // A direct cast, unlike the as-lookups elsewhere: if this service is absent, Clear
                // throws and the catch below handles it.
                var outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
                outputViewService.Clear();
            }
            catch (Exception ex)
            {
                var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.HandledExceptionHandler(ex);
            }

            try
            {
                var markerService = ServiceManager.Services.GetService(typeof(InstantReviewMarkerService)) as InstantReviewMarkerService;
                if (markerService != null)
                {
                    markerService.Clear();
                }
            }
            catch (Exception ex)
            {
                var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.HandledExceptionHandler(ex);
            }

            return VSConstants.S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            try
            {
                // A null hierarchy is ignored.
                if (pHierarchy == null)
                {
                    return VSConstants.S_OK;
                }

                object extObject;
                var hr = pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);
                // Any result other than S_OK, including other success codes, ends the call without
                // touching the solution model.
                if (hr != VSConstants.S_OK)
                {
                    return VSConstants.S_OK;
                }

                var project = extObject as Project;
                if (project != null)
                {
                    var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                    if (projectService == null)
                    {
                        return VSConstants.S_OK;
                    }

                    var sln = projectService.CurrentOpenSolution;
                    // With no model yet and fAdded equal to 1, the project triggers a full
                    // solution open. The local sln is not read again, so this call adds nothing
                    // itself; the project arrives only through that open.
                    if (sln == null)
                    {
                        if (fAdded == 1)
                        {
                            OnAfterOpenSolution(null, 1);
                        }
                        else
                        {
                            return VSConstants.S_OK;
                        }
                    }

                    if (sln != null)
                    {
                        var isUnavailable = false;
                        // When Constants.Version equals "15.0", reading Name probes the project. A
                        // throw marks the project unavailable, and it is not added to the model.
                        if (Constants.Version == "15.0")
                        {
                            try
                            {
                                var name = project.Name;
                            }
                            catch (Exception)
                            {
                                isUnavailable = true;
                            }
                        }

                        if (!isUnavailable)
                        {
                            // AddProject may return null; only a returned entry is registered.
                            var addedProject = sln.AddProject(project);
                            if (addedProject != null)
                            {
                                ProjectEntryRegistrar.RegisterProject(addedProject);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.HandledExceptionHandler(ex);
            }

            return VSConstants.S_OK;
        }

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            return VSConstants.S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            // For Constants.Version "15.0" no opening happens here, and the model is opened by
            // other callers of OpenSolutionInternal such as BackgroundWorker2_DoWork.
            if (Constants.Version == "15.0")
            {
                return VSConstants.S_OK;
            }

            return OpenSolutionInternal();
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        /// <summary>The method that is called when a <see cref="BackgroundWorker" /> object performs work.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="DoWorkEventArgs" /> that contains the event data.</param>
        private void BackgroundWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            // The status bar message is set before work starts and cleared in the finally block,
            // so it disappears even when loading throws.
            UnhandledExceptionManager.LogHandler("SEH BackgroundSL: starting...");

            var statusBarService = ServiceManager.Services.GetService(typeof(IStatusBarService)) as IStatusBarService;
            if (statusBarService != null)
            {
                statusBarService.Message = string.Format("{0}: loading solution...", Constants.ApplicationShortName);
            }

            try
            {
                // OpenSolutionInternal clears the loading flag in its own finally. The flag is
                // therefore set again here to cover AfterSolutionLoadComplete and OnDoWork, and
                // cleared in this method's finally.
                OpenSolutionInternal();

                this.solutionLoadInProcess = true;

                var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                // There is no null check and no catch in this method. An exception leaves after
                // the finally block runs, and BackgroundWorker hands it to RunWorkerCompleted
                // through the Error property.
                projectService.AfterSolutionLoadComplete();

                // When the first worker is idle, OnDoWork runs synchronously on this worker's
                // thread with this worker's arguments. When that worker is busy, its own run of
                // OnDoWork covers the work and nothing extra starts.
                if (!this.backgroundWorker.IsBusy)
                {
                    this.OnDoWork(this, e);
                }
            }
            finally
            {
                if (statusBarService != null)
                {
                    statusBarService.Message = string.Empty;
                }

                this.solutionLoadInProcess = false;

                UnhandledExceptionManager.LogHandler("SEH BackgroundSL: finished.");
            }
        }

        /// <summary>The method that is called when a <see cref="BackgroundWorker" /> object performs work.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="DoWorkEventArgs" /> that contains the event data.</param>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            UnhandledExceptionManager.LogHandler("SEH BackgroundWorker_DoWork: starting...");

            try
            {
                var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                // Without a solution model, references are not loaded, but StartReview below still
                // runs.
                if (projectService.CurrentOpenSolution != null)
                {
                    var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    // References load only when the parser has no system classes (null or Count
                    // 0). Once they are loaded, later calls skip this block.
                    if (parserService.SystemClasses == null || parserService.SystemClasses.Count == 0)
                    {
                        var referenceService = ServiceManager.Services.GetService(typeof(IReferenceService)) as IReferenceService;
                        // Skipped while the reference service is busy, so two loads never overlap
                        // through this path.
                        if (!referenceService.IsBusy)
                        {
                            referenceService.LoadSolutionReferences(
                                projectService.CurrentOpenSolution,
                                null,
                                new StatusTickEventArgs(StatusTickEventArgs.ThreadState.SolutionLoading, 0));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("SEH BackgroundWorker_DoWork: ", ex);
            }

            // This call sits outside the try block, so review starts even if reference loading
            // failed; an exception from StartReview itself is not caught here.
            RunningDocumentMonitor.GetInstance().StartReview(true);

            UnhandledExceptionManager.LogHandler("SEH BackgroundWorker_DoWork: finished.");
        }

        /// <summary>Removes the project from the open solution and notifies the violation view.</summary>
        /// <param name="projectPath">The project path.</param>
        private static void RemoveProjectFromSolution(string projectPath)
        {
            var projectService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
            var sln = projectService.CurrentOpenSolution;
            if (sln != null)
            {
                // The project is looked up by the same file name that is later removed. Only a
                // found project is removed, and only then is the violation view told.
                var projectByFileName = sln.GetProjectByProjectFileName(projectPath);
                if (projectByFileName != null)
                {
                    sln.RemoveProject(projectPath);

                    var violationViewService = ServiceManager.Services.GetService(typeof(ViolationViewGridService)) as ViolationViewGridService;
                    if (violationViewService != null)
                    {
                        // The name comes from the entry fetched before RemoveProject, so it is
                        // still available after the removal.
                        violationViewService.OnProjectRenamed(
                            projectByFileName.Name,
                            null,
                            ChoiceKind.Second);
                    }
                }
            }
        }

        /// <summary>
        /// Static, so OpenSolutionInternal and OnBeforeCloseSolution can attach and detach it with
        /// equal delegates. The two cleanups sit in separate try blocks, so parse information is
        /// cleared even if the parser clear fails.
        /// </summary>
        private static void OnSolutionClosed(object sender, SolutionEventArgs e)
        {
            try
            {
                var classExplorerService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
                if (classExplorerService != null)
                {
                    classExplorerService.Clear(true);
                }
            }
            catch (Exception ex)
            {
                var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof (IHandledExceptionService));
                hes.HandledExceptionHandler(ex);
            }

            try
            {
                var solutionParserService = (SolutionParserService)ServiceManager.Services.GetService(typeof (SolutionParserService));
                solutionParserService.ClearParseInformation();
            }
            catch (Exception ex)
            {
                var hes = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                hes.HandledExceptionHandler(ex);
            }
        }

        /// <summary>Opens the current IDE solution in the project service when it holds supported projects.</summary>
        /// <returns>Always <see cref="VSConstants.S_OK" />.</returns>
        internal int OpenSolutionInternal()
        {
            UnhandledExceptionManager.LogHandler("SEH OnAfterOpenSolutionInternal: starting...");

            // Looks up the concrete VsProjectService type. It returns early when a model already
            // exists, so the several callers open the solution only once. The loading flag is not
            // touched on this exit.
            var projectService = ServiceManager.Services.GetService(typeof(VsProjectService)) as VsProjectService;
            if (projectService == null || projectService.CurrentOpenSolution != null)
            {
                UnhandledExceptionManager.LogHandler("SEH OnAfterOpenSolutionInternal: exit due to solution exists.");
                return VSConstants.S_OK;
            }

            // Both values are set before the try block. The finally block then clears the flag on
            // every later exit, including the returns inside the try block, while phase stays
            // Middle.
            this.solutionLoadInProcess = true;
            this.phase = Phase.Middle;

            try
            {
                var canLoadSolution = false;
                var ambienceService = ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
                if (ambienceService == null) {
                    return VSConstants.S_OK;
                }

                var dte = ambienceService.ApplicationObject;

                var solution = dte.Solution;
                if (solution != null)
                {
                    if (solution.Projects != null)
                    {
                        // Reading Count is guarded. A throwing collection leaves count at 0 and
                        // canLoadSolution false, which ends the method at the check below.
                        var count = 0;
                        try
                        {
                            count = solution.Projects.Count;
                        }
                        catch (Exception)
                        {
                        }

                        if (count > 0)
                        {
                            var projs = solution.Projects;
                            if (projs != null)
                            {
                                if (projs.Count > 0)
                                {
                                    IEnumerator enumerator = null;
                                    try
                                    {
                                        enumerator = projs.GetEnumerator();
                                    }
                                    catch (NullReferenceException)
                                    {
                                    }
                                    catch (Exception ex)
                                    {
                                        UnhandledExceptionManager.LogExceptionHandler(ex);
                                    }

                                    if (enumerator != null)
                                    {
                                        try
                                        {
                                            // The loop stops at the first qualifying project. A
                                            // break inside the switch only leaves the switch,
                                            // which is why canLoadSolution is tested right after
                                            // it; the other breaks leave the loop.
                                            while (enumerator.MoveNext())
                                            {
                                                var proj = enumerator.Current as Project;
                                                if (proj != null)
                                                {
                                                    var isUnloadedProject = false;

                                                    object projectObject = null;
                                                    try
                                                    {
                                                        // Projects whose Object throws
                                                        // NotImplementedException or is null are skipped
                                                        // without any of the checks below.
                                                        projectObject = proj.Object;
                                                    }
                                                    catch (NotImplementedException)
                                                    {
                                                    }

                                                    if (projectObject != null || isUnloadedProject)
                                                    {
                                                        string uniqueName = null;
                                                        try
                                                        {
                                                            uniqueName = isUnloadedProject ? proj.FullName : proj.UniqueName;
                                                            if (!string.IsNullOrEmpty(uniqueName))
                                                            {
                                                                var temp1 = string.Empty;
                                                                try
                                                                {
                                                                    // The extension is upper-cased with the invariant
                                                                    // culture for the comparison. If extracting it
                                                                    // throws, temp1 stays empty and the SQL fallback is
                                                                    // not applied.
                                                                    temp1 = Path.GetExtension(uniqueName).ToUpper(CultureInfo.InvariantCulture);
                                                                }
                                                                catch (Exception)
                                                                {
                                                                }

                                                                // For a .SQLPROJ unique name that File.Exists does
                                                                // not find, the project's FileName is used instead.
                                                                if (temp1 == ".SQLPROJ")
                                                                {
                                                                    if (!File.Exists(uniqueName))
                                                                    {
                                                                        uniqueName = proj.FileName;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (NotImplementedException)
                                                        {
                                                        }

                                                        if (uniqueName != null)
                                                        {
                                                            // File.Exists resolves relative names against the
                                                            // process's current directory. For example,
                                                            // "C:\src\App\App.csproj" with the file present
                                                            // gives ".CSPROJ", which sets canLoadSolution and
                                                            // ends the loop.
                                                            if (isUnloadedProject || File.Exists(uniqueName))
                                                            {
                                                                // This extension call has no try block of its own; a
                                                                // throw here reaches the loop's outer catch and ends
                                                                // enumeration.
                                                                var s2 = Path.GetExtension(uniqueName).ToUpper(CultureInfo.InvariantCulture);
                                                                switch (s2)
                                                                {
                                                                    case ".VBPROJ":
                                                                    case ".CSPROJ":
                                                                    case ".SQLPROJ":
                                                                    case ".KPROJ":
                                                                    case ".XPROJ":
                                                                        canLoadSolution = true;
                                                                        break;
                                                                }

                                                                if (canLoadSolution)
                                                                    break;
                                                            }
                                                        }

                                                        try
                                                        {
                                                            // An ordinal, case-sensitive match on the project's
                                                            // Kind string. Such a project makes the solution
                                                            // loadable once it has any project items.
                                                            if (proj.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
                                                            {
                                                                try
                                                                {
                                                                    var projectItems = proj.ProjectItems;
                                                                    if (proj.ProjectItems != null)
                                                                    {
                                                                        if (proj.ProjectItems.Count > 0)
                                                                        {
                                                                            canLoadSolution = true;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception)
                                                                {
                                                                }
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            UnhandledExceptionManager.LogExceptionHandler(ex);
                                                        }

                                                        // Last fallbacks, tested only when nothing matched:
                                                        // the unique name is an existing directory, or it
                                                        // contains an http, https or ftp scheme in any
                                                        // letter case.
                                                        if (!canLoadSolution)
                                                        {
                                                            if (uniqueName != null)
                                                            {
                                                                if (Directory.Exists(uniqueName))
                                                                {
                                                                    canLoadSolution = true;
                                                                    break;
                                                                }
                                                            }

                                                            if (uniqueName != null)
                                                            {
                                                                if (uniqueName.ToLower(CultureInfo.InvariantCulture).Contains("http://") ||
                                                                    uniqueName.ToLower(CultureInfo.InvariantCulture).Contains("https://") ||
                                                                    uniqueName.ToLower(CultureInfo.InvariantCulture).Contains("ftp://"))
                                                                {
                                                                    canLoadSolution = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            UnhandledExceptionManager.GenericExceptionHandler(ex);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Without a qualifying project the model is not opened. The finally block
                    // clears the flag, and phase remains Middle.
                    if (!canLoadSolution)
                    {
                        return VSConstants.S_OK;
                    }

                    if (projectService.CurrentOpenSolution == null)
                    {
                        UnhandledExceptionManager.LogHandler(
                            "Opening solution - " +
                            solution.FullName +
                            ", projects = " + solution.Projects.Count.ToString());

                        // After this call the model is registered only if it was actually created,
                        // and OnSolutionClosed is attached whether or not it was.
                        projectService.OpenSolution(solution, false);

                        if (projectService.CurrentOpenSolution != null)
                        {
                            ProjectEntryRegistrar.RegisterSolution(projectService.CurrentOpenSolution);
                        }

                        if (projectService.CurrentOpenSolution != null)
                        {
                            if (projectService.CurrentOpenSolution.Projects != null) {
                                UnhandledExceptionManager.LogHandler(
                                    "Solution opened - " +
                                    projectService.CurrentOpenSolution.Name +
                                    ", projects = " + projectService.CurrentOpenSolution.Projects.Count +
                                    ", Size = " + projectService.CurrentOpenSolution.Size + " bytes");
                            }
                        }

                        projectService.SolutionClosed += new SolutionEventHandler(OnSolutionClosed);
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("(projectService.CurrentOpenSolution != null");
                    }

                    // Only for Constants.Version "8.0" or "9.0" does this method start reference
                    // loading, and only when the first worker is idle. Other values leave that to
                    // the second worker's path.
                    var isVS2005 = Constants.Version == "8.0" || Constants.Version == "9.0";
                    if (isVS2005)
                    {
                        if (!this.backgroundWorker.IsBusy)
                        {
                            UnhandledExceptionManager.LogHandler("OnAfterOpenSolution: loading solution references...");
                            this.backgroundWorker.RunWorkerAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
            finally
            {
                // Runs on every exit after the flag was set, including early returns and caught
                // exceptions.
                this.solutionLoadInProcess = false;
            }

            return VSConstants.S_OK;
        }
    }
}
