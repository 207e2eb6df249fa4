using System;

using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Analysis
{
    /// <summary>
    /// Manages the debugger events.
    /// </summary>
    internal sealed class DebuggerModeListener : IVsDebuggerEvents
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public DebuggerModeListener()
        {
            // The listener starts in design mode, so IsDebugging is false until the debugger
            // reports a different mode.
            this.currentMode = DBGMODE.DBGMODE_Design;
        }
        #endregion

        #region Variables
        //--------------------------------------------------------
        // Itself
        //--------------------------------------------------------

        /// <summary>
        /// The single instance of this class.
        /// </summary>
        private static DebuggerModeListener singleton = new DebuggerModeListener();

        //--------------------------------------------------------
        // Others
        //--------------------------------------------------------

        /// <summary>
        /// The IVsDebugger advise value.
        /// </summary>
        uint docTableCookie = VSConstants.VSCOOKIE_NIL;
        /// <summary>
        /// The current debugging mode.
        /// </summary>
        DBGMODE currentMode;
        #endregion

        #region Properties

        #region IsDebugging
        /// <summary>
        /// Gets a value indicating whether we are in debug mode.
        /// </summary>
        public bool IsDebugging()
        {
            // Any mode other than design, including break and edit-and-continue, counts as
            // debugging.
            return this.currentMode != DBGMODE.DBGMODE_Design;
        }
        #endregion
        #endregion

        #region Methods

        #region GetInstance
        /// <summary>
        /// Gets the single instance of this class.
        /// </summary>
        /// <returns>The single instance.</returns>
        public static DebuggerModeListener GetInstance()
        {
            // One shared instance holds both the cookie and the last mode, so IsDebugging reflects
            // the events this instance received.
            return singleton;
        }
        #endregion
        #region Subscribe
        /// <summary>
        /// Registers the event listeners.
        /// </summary>
        public void Subscribe()
        {
            try
            {
                // Cleared before advising so a failed or skipped advise leaves Unsubscribe with
                // nothing to release.
                this.docTableCookie = VSConstants.VSCOOKIE_NIL;
                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (packageService != null)
                {
                    //attempt to get necessary services
                    //-----------------------------------------------
                    IVsDebugger vsDebugger = packageService.GetService(typeof(IVsDebugger)) as IVsDebugger;
                    //check which ones are ok and act accordingly
                    //-----------------------------------------------
                    if (vsDebugger != null)
                    {
                        // After a successful advise the debugger calls OnModeChange on this object
                        // until the cookie is unadvised.
                        ErrorHandler.ThrowOnFailure(vsDebugger.AdviseDebuggerEvents(this, out this.docTableCookie));
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }
        #endregion
        #region Unsubscribe
        /// <summary>
        /// Unregisters the event listeners.
        /// </summary>
        public void Unsubscribe()
        {
            try
            {
                // Unsubscribing twice, or without a successful Subscribe, does nothing.
                if (this.docTableCookie != VSConstants.VSCOOKIE_NIL)
                {
                    IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                    if (packageService != null)
                    {
                        IVsDebugger vsDebugger = packageService.GetService(typeof(IVsDebugger)) as IVsDebugger;

                        if (vsDebugger != null)
                        {
                            ErrorHandler.ThrowOnFailure(vsDebugger.UnadviseDebuggerEvents(this.docTableCookie));
                        }
                    }

                    // The cookie is dropped even if the debugger service could not be obtained, so
                    // it is never unadvised twice.
                    this.docTableCookie = VSConstants.VSCOOKIE_NIL;
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }
        }
        #endregion
        #region OnModeChange
        /// <summary>
        /// Handles the debugger event raised to change the debugger mode.
        /// </summary>
        /// <param name="dbgmodeNew">The first dbgmode new.</param>
        /// <returns>Zero. Other values are reserved for future use.</returns>
        public int OnModeChange(DBGMODE dbgmodeNew)
        {
            // The mode is stored before acting on it, so IsDebugging is already updated when the
            // monitor is paused or resumed.
            this.currentMode = dbgmodeNew;

            switch (dbgmodeNew)
            {
                // Returning to design mode resumes document monitoring that was paused while
                // running.
                case DBGMODE.DBGMODE_Design:
                    RunningDocumentMonitor.GetInstance().EnableTimer();
                    break;
                // Break, run and edit-and-continue modes all pause monitoring; repeated
                // transitions between them call Pause again.
                case DBGMODE.DBGMODE_Break:
                case DBGMODE.DBGMODE_Run:
                case DBGMODE.DBGMODE_Enc:
                case DBGMODE.DBGMODE_EncMask:
                    RunningDocumentMonitor.GetInstance().DisableTimer();
                    break;
                // Unknown mode values leave the monitor in its current state, though currentMode
                // is still updated.
                default:
                    break;
            }

            return VSConstants.S_OK;
        }
        #endregion

        #endregion
    }
}
