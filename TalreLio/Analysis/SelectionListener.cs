using System;
using System.Linq;

using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;

namespace Analysis
{
    /// <summary>
    /// Manages the selection events.
    /// </summary>
    internal sealed class SelectionListener : IVsSelectionEvents
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public SelectionListener()
        {
        }
        #endregion

        #region Variables
        //-------------------------------------------------------
        // Itself
        //-------------------------------------------------------
        /// <summary>
        /// The single instance of this class.
        /// </summary>
        private static SelectionListener instance = new SelectionListener();
        //-------------------------------------------------------
        // Others
        //-------------------------------------------------------

        /// <summary>
        /// The IVsMonitorSelection advise value.
        /// </summary>
        private uint docTableCookie = VSConstants.VSCOOKIE_NIL;

        /// <summary>
        /// Current selection open timer.
        /// </summary>
        private Timer selectionOpenTimer;

        /// <summary>
        /// The selected file.
        /// </summary>
        private string selectedFile;
        #endregion

        #region Methods

        #region GetInstance

        /// <summary>
        /// Gets the single instance of this class.
        /// </summary>
        /// <returns>The single instance.</returns>
        public static SelectionListener GetInstance()
        {
            // All callers share this instance, so the timer and the last selected file are shared
            // too.
            return instance;
        }
        #endregion
        #region Subscribe

        /// <summary>
        /// Registers the event listeners.
        /// </summary>
        /// <param name="monitorSelection">The IVsMonitorSelection object to register to.</param>
        public void Subscribe(IVsMonitorSelection monitorSelection)
        {
            this.docTableCookie = VSConstants.VSCOOKIE_NIL;
            // The advise result is checked afterwards so that a failure is only logged and the
            // timer is still created below.
            int hrAdvise = monitorSelection.AdviseSelectionEvents(this, out this.docTableCookie);
            try
            {
                ErrorHandler.ThrowOnFailure(hrAdvise);
            }
            catch (Exception ex)
            {
                // A failed advise is logged rather than rethrown; the cookie may stay VSCOOKIE_NIL
                // and Unsubscribe then skips the unadvise.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services
                    .GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }

            //create a selection open timer
            //-----------------------------------------------
            this.selectionOpenTimer = new System.Windows.Forms.Timer();
            // 500 ms delays filtering after a selection so rapid clicks through the solution
            // restart the wait instead of filtering each item.
            this.selectionOpenTimer.Interval = 500;
            this.selectionOpenTimer.Tick += this.OnSelectionOpenTimerTick;
        }
        #endregion
        #region Unsubscribe
        /// <summary>
        /// Unregisters the event listeners.
        /// </summary>
        /// <param name="monitorSelection">The IVsMonitorSelection object to unregister from.</param>
        /// <remarks>
        /// This is not the same as IVsSelectionEvents.OnSelectionChanged.<br/>
        /// This method is used to unregister from the events.
        /// </remarks>
        public void Unsubscribe(IVsMonitorSelection monitorSelection)
        {
            // Unsubscribe must follow Subscribe: the timer code after this block dereferences
            // selectionOpenTimer, which only Subscribe creates.
            try
            {
                if (monitorSelection != null)
                {
                    if (this.docTableCookie != VSConstants.VSCOOKIE_NIL)
                    {
                        int hr = monitorSelection.UnadviseSelectionEvents(this.docTableCookie);
                        // The cookie is cleared before the result is checked, so a failed unadvise
                        // is not retried on a later call.
                        this.docTableCookie = VSConstants.VSCOOKIE_NIL;

                        try
                        {
                            ErrorHandler.ThrowOnFailure(hr);
                        }
                        catch (Exception ex)
                        {
                            IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services
                                .GetService(typeof(IHandledExceptionService));
                            handledExceptionService.LogExceptionHandler(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.GenericExceptionHandler(ex);
            }

            //remove selection open timer
            //-----------------------------------------------
            this.selectionOpenTimer.Tick -= this.OnSelectionOpenTimerTick;
            // Dropping the reference after detaching the handler means a later Unsubscribe without
            // a new Subscribe would fail on the null timer.
            this.selectionOpenTimer = null;
        }
        #endregion
        #region OnSelectionChanged

        /// <summary>
        /// Raised when <c>Selection</c> changes completely.
        /// </summary>
        /// <param name="pHierOld">Pointer to the <see cref="IVsHierarchy"/> interface exposing the old selection.</param>
        /// <param name="itemidOld">Item identifier of the old selection. Equals <see cref="VSConstants.VSITEMID_NIL"/> if no selection.</param>
        /// <param name="pMISOld">Pointer to the <see cref="IVsMultiItemSelect"/> interface exposing the old current tool window selection. <br/>Returns a Null reference if the old selection was single. Can only be Null if it was single.</param>
        /// <param name="pSCOld">Pointer to the <see cref="ISelectionContainer"/> interface exposing the old current tool window selection. Returns a Null reference if the old selection was single. Can only be Null if it was single.</param>
        /// <param name="pHierNew">Pointer to the <see cref="IVsHierarchy"/> interface exposing the new selection. Equals a Null reference if no selection.</param>
        /// <param name="itemidNew">Item identifier of the new selection. Equals <see cref="VSConstants.VSITEMID_NIL"/> if no selection.</param>
        /// <param name="pMISNew">Pointer to the <see cref="IVsMultiItemSelect"/> interface exposing the new current tool window selection. <br/>Returns a Null reference if the new selection is single. Can only be Null if it is single.</param>
        /// <param name="pSCNew">Pointer to the <see cref="ISelectionContainer"/> interface exposing the new current tool window selection.  Returns a Null reference if the new selection is single. Can only be Null if it is single.</param>
        /// <returns>Zero. Other values are reserved for future use.</returns>
        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, 
            IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, 
            IVsHierarchy pHierNew, uint itemidNew, 
            IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            string fileName;

            try
            {
                if (pHierNew != null)
                {
                    //try to get object's name from the hierarchy
                    //-----------------------------------------------
                    int hr = pHierNew.GetCanonicalName(itemidNew, out fileName);
                    // Only the output name is checked, not hr, so a failed lookup that still
                    // returns a name is treated like a success.
                    if (fileName != null)
                    {
                        //if it has a name...
                        if (fileName.Length > 0)
                        {
                            //if it has an extension
                            if (System.IO.Path.HasExtension(fileName))
                            {
                                //get package service
                                IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                                if (packageService != null)
                                {
                                    //get solution service
                                    IVsSolution svcVsSolution = (IVsSolution)packageService.GetService(
                                        typeof(IVsSolution));
                                    // The solution checks, the project check and the grid checks
                                    // must all pass; if any fails the selection is ignored and no
                                    // timer starts.
                                    if (SolutionPropertyReader.GetSolutionBoolProperty(svcVsSolution))
                                    {
                                        if (SolutionPropertyReader.GetSolutionIntProperty(svcVsSolution) > 0)
                                        {
                                            //check if we have an open solution
                                            IProjectService projectService = (IProjectService)ServiceManager.Services
                                                .GetService(typeof(IProjectService));
                                            if (projectService != null)
                                            {
                                                if (projectService.HasProjects)
                                                {
                                                    ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services
                                                        .GetService(typeof(ViolationViewGridService));
                                                    if (gridService != null)
                                                    {
                                                        // Filtering by file only applies while the results
                                                        // grid is showing solution-wide results with a view
                                                        // present.
                                                        if (gridService.IsSolutionScope())
                                                        {
                                                            if (gridService.SolutionView() != null)
                                                            {
                                                                //start a timer to apply the file filter
                                                                this.selectedFile = fileName;
                                                                // Enabling an already running timer does not reset
                                                                // it; the file recorded here is the one filtered
                                                                // when the tick arrives.
                                                                this.selectionOpenTimer.Enabled = true;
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
            }
            catch (Exception ex)
            {
                // Errors from the hierarchy or services are logged and the event still returns
                // S_OK to the selection monitor.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services
                    .GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }

            return VSConstants.S_OK;
        }
        #endregion
        #region OnSelectionOpenTimerTick

        /// <summary>
        /// Handles the OpenTimer.Tick event of this class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnSelectionOpenTimerTick(object sender, EventArgs e)
        {
            // Each tick runs once per selection burst, because the timer is disabled before any
            // other work.
            try
            {
                //disable timer
                //-----------------------------------------------
                this.selectionOpenTimer.Enabled = false;

                //check for the add-in service
                //-----------------------------------------------
                IAmbienceAddInService dteAddInEngine = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (dteAddInEngine != null)
                {
                    // Both values start null so a failure reading the active document leads to no
                    // filter being applied.
                    EnvDTE.Document activeDocument = null;
                    string indentifier = null;

                    try
                    {
                        //attempt to get the active document
                        //-----------------------------------------------
                        activeDocument = dteAddInEngine.ApplicationObject.ActiveDocument;
                        if (activeDocument != null)
                        {
                            //attempt to get the document kind 
                            //-----------------------------------------------
                            indentifier = activeDocument.Kind;
                        }
                    }
                    catch
                    {
                        //if we couldn't get the document kind, same actions as if
                        //the services were not available
                    }

                    //apply the filter for the selected file
                    //-----------------------------------------------
                    if (indentifier != null)
                    {
                        // The filter is applied only when the active document's kind matches this
                        // identifier, compared without regard to case.
                        if (indentifier.Equals("{485fbbbe-edfa-4775-94f3-79ed9d5ce70e}", 
                            StringComparison.OrdinalIgnoreCase))
                        {
                            ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services
                                .GetService(typeof(ViolationViewGridService));
                            if (gridService != null)
                            {
                                // The file stored by the last qualifying OnSelectionChanged is
                                // used, even if the selection changed later without qualifying.
                                gridService.SetSolutionFilter(this.selectedFile);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignored - not a real problem
            }
        }
        #endregion

        #region OnCmdUIContextChanged
        /// <summary>
        /// Raised when environment UI context is activated.
        /// </summary>
        /// <param name="dwCmdUICookie">Context ID.</param>
        /// <param name="fActive">Boolean value indicating if the new context is active.</param>
        /// <returns>Zero. Other values are reserved for future use.</returns>
        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            // Context changes are not used; S_OK is returned so the monitor keeps delivering
            // events.
            return VSConstants.S_OK;
        }
        #endregion
        #region OnElementValueChanged
        /// <summary>
        /// Called when environment window value changes.
        /// </summary>
        /// <param name="elementid">The element's ID.</param>
        /// <param name="varValueOld">Old value.</param>
        /// <param name="varValueNew">New value.</param>
        /// <returns>Zero. Other values are reserved for future use.</returns>
        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            // Element value changes are not used; only full selection changes drive the file
            // filter.
            return VSConstants.S_OK;
        }
        #endregion

        #endregion
    }
}
