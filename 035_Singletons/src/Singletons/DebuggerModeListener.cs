/*
 * Keeps one shared listener for debugger mode changes and exposes whether the debugger is anywhere
 * other than design mode. Subscribe gets the IVsDebugger through the IPackageService, advises this
 * object, and keeps the cookie that Unsubscribe later hands back. OnModeChange records each new
 * mode and then drives RunningDocumentWatcher: returning to design calls HandleSolutionOpened, and
 * run, break or edit-and-continue modes restart its review timer. Failed HRESULTs become
 * exceptions, which both subscription methods catch and pass to the generic exception handler.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace Singletons
{
    /// <summary>
    /// IVsDebuggerEvents implementation.
    /// </summary>
    internal sealed class DebuggerModeListener : IVsDebuggerEvents
    {
        private const uint NilCookie = 0;

        // The cookie for the DebuggerEvents event handler
        private uint broadcastCookie;

        /// <summary>
        /// Set to Design in the constructor, so IsInDebugMode reports false until the first
        /// OnModeChange arrives.
        /// </summary>
        private DBGMODE CurrentMode;

        /// <summary>
        /// Constructor of the DebuggerModeListener class.
        /// </summary>
        public DebuggerModeListener()
        {
            this.CurrentMode = DBGMODE.DBGMODE_Design;
        }

        private static DebuggerModeListener instance = new DebuggerModeListener();

        /// <summary>
        /// Singleton pattern for the debugger events.
        /// </summary>
        public static DebuggerModeListener Instance
        {
            get { return instance; }
        }

        public bool IsInDebugMode
        {
            // Run, Break and Enc all count as debug mode; only Design yields false.
            get { return this.CurrentMode != DBGMODE.DBGMODE_Design; }
        }

        public void Subscribe()
        {
            try
            {
                // Reset so that a missing package service or debugger leaves the listener
                // unsubscribed.
                this.broadcastCookie = NilCookie;

                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null)
                {
                    var debuggerIid = typeof(IVsDebugger).GUID;
                    IVsDebugger debugger = packageService.GetService(typeof(IVsDebugger)) as IVsDebugger;
                    if (debugger != null)
                    {
                        int hr = debugger.AdviseDebuggerEvents(this, out this.broadcastCookie);

                        // A failing HRESULT throws here, and the catch below hands it to
                        // GenericExceptionHandler instead of the caller.
                        ErrorHandler.ThrowOnFailure(hr);
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        public void Unsubscribe()
        {
            try
            {
                // A nil cookie means nothing to unadvise, so calling this twice or before
                // Subscribe does nothing.
                if (this.broadcastCookie != NilCookie)
                {
                    IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (packageService != null)
                    {
                        var debuggerIid = typeof(IVsDebugger).GUID;
                        IVsDebugger debugger = packageService.GetService(typeof(IVsDebugger)) as IVsDebugger;
                        if (debugger != null)
                        {
                            int hr = debugger.UnadviseDebuggerEvents(this.broadcastCookie);

                            ErrorHandler.ThrowOnFailure(hr);
                        }
                    }
                    // Skipped when ThrowOnFailure throws, so the cookie then remains set and a
                    // later call tries to unadvise again.
                    this.broadcastCookie = NilCookie;
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }

        public int OnModeChange(DBGMODE dbgmodeNew)
        {
            // Stored before dispatching, so IsInDebugMode already reflects the new mode while the
            // watcher calls below run.
            this.CurrentMode = dbgmodeNew;

            // Exceptions from RunningDocumentWatcher are not caught here and reach the caller. A
            // mode value matching none of the labels only updates CurrentMode.
            switch (dbgmodeNew)
            {
                // Returning to design mode is handled by the watcher as if the solution had just
                // been opened.
                case DBGMODE.DBGMODE_Design:
                    RunningDocumentWatcher.GetInstance().HandleSolutionOpened();
                    break;

                case DBGMODE.DBGMODE_Run:
                case DBGMODE.DBGMODE_Break:
                case DBGMODE.DBGMODE_Enc:
                case DBGMODE.DBGMODE_EncMask:
                    RunningDocumentWatcher.GetInstance().RestartReviewTimer();
                    break;
            }

            return VSConstants.S_OK;
        }
    }
}
