/*
 * Watches selection changes and, half a second after a qualifying file item is selected, records
 * its canonical name in the CodeReviewService selection history. OnSelectionChanged accepts a name
 * only after a chain of checks on the solution, open documents, projects and the review service.
 * It then stores the name in currentSelection and starts a Windows Forms timer. The tick handler
 * stops the timer and traces the stored name, but only when the active document's Kind equals one
 * fixed GUID. Subscribe creates the timer, so it has to run before selection events and before
 * Unsubscribe, which releases the timer. Selection handling and the tick log or swallow their
 * exceptions so the shell always gets S_OK.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace Singletons
{
    /// <summary>
    /// Handles the selection container.
    /// </summary>
    internal sealed class SelectionListener : IVsSelectionEvents
    {
        private const uint NilCookie = 0;

        // The cookie for the SelectionEvents event handler
        uint selectionEventCookie;

        /// <summary>
        /// Started by OnSelectionChanged and stopped by the tick handler, so each start produces at
        /// most one tick.
        /// </summary>
        private Timer idleTimer;

        /// <summary>
        /// Overwritten by each newer qualifying selection, so the tick traces only the most recent
        /// name.
        /// </summary>
        private string currentSelection;

        public SelectionListener()
        {
        }

        /// <summary>
        /// Created eagerly by the static initializer, so Instance is never null.
        /// </summary>
        private static SelectionListener instance = new SelectionListener();

        /// <summary>
        /// Singleton pattern for the selection events.
        /// </summary>
        public static SelectionListener Instance
        {
            get { return instance; }
        }

        public void Subscribe(IVsMonitorSelection selectionMonitor)
        {
            // The advise call below sits outside the try, so an exception it throws reaches the
            // caller and the timer is not created.
            this.selectionEventCookie = NilCookie;

            // Advise the events
            int hr = selectionMonitor.AdviseSelectionEvents(this, out this.selectionEventCookie);
            try
            {
                // A failing HRESULT is only logged through IHandledExceptionService; the timer is
                // still prepared afterwards.
                ErrorHandler.ThrowOnFailure(hr);
            }
            catch (Exception ex)
            {
                var svc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                svc.LogExceptionHandler(ex);
            }

            // Prepare timer
            idleTimer = new Timer();
            // 500 ms: a selection made at time t is traced at about t + 0.5 s if no later tick
            // intervenes.
            idleTimer.Interval = 500;
            idleTimer.Tick += new EventHandler(IdleTimer_Tick);
        }

        public void Unsubscribe(IVsMonitorSelection selectionMonitor)
        {
            try
            {
                if (selectionMonitor != null)
                {
                    if (this.selectionEventCookie != NilCookie)
                    {
                        int hr = selectionMonitor.UnadviseSelectionEvents(this.selectionEventCookie);
                        // Cleared before the HRESULT is checked, so a failed unadvise still leaves
                        // the listener unsubscribed and is only logged.
                        this.selectionEventCookie = NilCookie;

                        try
                        {
                            ErrorHandler.ThrowOnFailure(hr);
                        }
                        catch (Exception ex)
                        {
                            var svc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                            svc.LogExceptionHandler(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            // Runs outside the try and also when selectionMonitor is null. Removing with a new
            // delegate works because delegates for the same method and target compare equal.
            idleTimer.Tick -= new EventHandler(IdleTimer_Tick);
            idleTimer = null;
        }

        /// <summary>
        /// This notification occurs when the value of the context is changed.
        /// </summary>
        /// <param name="dwCmdUICookie">The cookie that represents the context for which the command UI is set.</param>
        /// <param name="fActive">Value associated with this event. In this enumeration, 
        /// either 0 (context inactive) or 1 (context active).</param>
        /// <returns>If the method succeeds, it returns S_OK.
        /// If it fails, it returns an error code.</returns>
        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Implements an IVsSelectionEvents interface method.
        /// </summary>
        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Implements an IVsSelectionEvents interface method.
        /// </summary>
        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            // Stays null if GetCanonicalName does not set it, and the checks below then stop.
            string name = null;

            try
            {
                if (pHierNew != null)
                {
                    // The outcome is judged by the returned name alone; the HRESULT is not
                    // consulted.
                    int hr = pHierNew.GetCanonicalName(itemidNew, out name);

                    if (name != null && name.Length > 0)
                    {
                        // Each condition in this chain must hold: a valid filename, an open
                        // solution with at least one open document, loaded projects, and an
                        // enabled review service with a custom file name. Otherwise nothing is
                        // stored and the timer is left as it was.
                        if (StringHelper.IsValidFilename(name))
                        {
                            var svc = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));

                            if (svc != null)
                            {
                                var solution = (IVsSolution)svc.GetService(typeof(IVsSolution));
                                if (SolutionHelper.IsSolutionOpen(solution))
                                {
                                    if (SolutionHelper.GetCountOpenDocuments(solution) > 0)
                                    {
                                        var service = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                                        if (service != null)
                                        {
                                            if (service.HasProjects)
                                            {
                                                var reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));

                                                if (reviewService != null)
                                                {
                                                    if (reviewService.IsEnabled())
                                                    {
                                                        if (reviewService.GetCustomFileName() != null)
                                                        {
                                                            // Selecting file A and then file B within 500 ms
                                                            // leaves B here, so only B reaches the history.
                                                            this.currentSelection = name;

                                                            this.idleTimer.Start();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the chain is logged and swallowed, so the shell still receives
                // S_OK.
                var svc = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                svc.LogExceptionHandler(ex);
            }

            return VSConstants.S_OK;
        }

        private void IdleTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopped first, so the timer fires once per Start even when the steps below
                // throw.
                this.idleTimer.Stop();

                var svc = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                if (svc != null)
                {
                    EnvDTE.Document doc = null;
                    string guid = null;
                    // Reading ActiveDocument or Kind may throw; the empty catch leaves guid null,
                    // which skips tracing.
                    try
                    {
                        doc = svc.ApplicationObject.ActiveDocument;
                        if (doc != null)
                        {
                            guid = doc.Kind;
                        }
                    }
                    catch
                    {
                    }

                    if (guid != null)
                    {
                        // Only an active document whose Kind matches this GUID, ignoring case,
                        // gets the selection traced.
                        if (guid.Equals("{485fbbbe-edfa-4775-94f3-79ed9d5ce70e}", StringComparison.OrdinalIgnoreCase))
                        {
                            CodeReviewService reviewService = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
                            if (reviewService != null)
                            {
                                // Passes the name stored by OnSelectionChanged, which is not
                                // necessarily the active document's name.
                                reviewService.TraceFileSelectionHistory(this.currentSelection);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
