using System;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace DocComments
{
    /// <summary>
    /// The package's listener of the IDE's solution events: knows whether a solution is open or
    /// still opening, and hands the opened solution to the project service.
    /// </summary>
    internal sealed class DteAccessor : IVsSolutionEvents
    {
        private const int S_OK = 0;

        private static readonly DteAccessor instance = new DteAccessor();

        private IVsSolution vsSolution;

        private uint cookie;

        private bool loaded;

        private bool loading;

        public static DteAccessor GetInstance()
        {
            return instance;
        }

        public void SetVsSolution(IVsSolution solution)
        {
            vsSolution = solution;
        }

        /// <summary>
        /// Listens to the solution's events (a null solution is only kept).
        /// </summary>
        public void AdviseEvents(IVsSolution solution)
        {
            SetVsSolution(solution);
            if (solution != null && cookie == 0)
            {
                solution.AdviseSolutionEvents(this, out cookie);
            }
        }

        public bool IsSolutionLoaded()
        {
            return loaded;
        }

        public bool IsSolutionLoading()
        {
            return loading;
        }

        /// <summary>
        /// The IDE is debugging (in break or run mode); false when the debugger cannot be asked.
        /// </summary>
        public bool IsInDebugMode()
        {
            try
            {
                var addInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                return addInService != null && addInService.ApplicationObject != null
                    && addInService.ApplicationObject.Debugger.CurrentMode != EnvDTE.dbgDebugMode.dbgDesignMode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the IDE's current solution in the project service, so its files are parsed as
        /// parts of their projects.
        /// </summary>
        public int ReloadDocumentData()
        {
            loading = true;
            try
            {
                var addInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                var projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                if (addInService != null && projectService != null && addInService.ApplicationObject != null)
                {
                    projectService.OpenSolutionFromDTE(addInService.ApplicationObject);
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("DteAccessor->ReloadDocumentData", ex);
            }
            finally
            {
                loading = false;
            }
            return S_OK;
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            loaded = true;
            return ReloadDocumentData();
        }

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            loaded = false;
            return S_OK;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            return S_OK;
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return S_OK;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            return S_OK;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return S_OK;
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            return S_OK;
        }
    }
}
