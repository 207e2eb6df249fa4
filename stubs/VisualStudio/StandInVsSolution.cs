// Stand-in for Visual Studio's solution service (IVsSolution, SVsSolution, supplied by the IDE) over the stand-in
// DTE's solution: whether it is open, its project count, base name and folder, and the packages' solution-event
// sinks, to which RaiseAfterOpenSolution reports an opened solution, and each project's hierarchy by its unique name.
// Only the members the packages call; the rest throw.
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public class StandInVsSolution : IVsSolution, SVsSolution
    {
        private const int NotImplemented = -2147467263;
        private const int InvalidArgument = -2147024809;
        private readonly StandInSolution solution;
        private readonly Dictionary<uint, IVsSolutionEvents> sinks = new Dictionary<uint, IVsSolutionEvents>();
        private uint lastCookie;

        public StandInVsSolution(StandInSolution solution)
        {
            this.solution = solution;
        }

        /// <summary>Tells the sinks the solution has opened, as the IDE does once it has loaded it.</summary>
        public void RaiseAfterOpenSolution()
        {
            foreach (IVsSolutionEvents sink in new List<IVsSolutionEvents>(sinks.Values))
            {
                sink.OnAfterOpenSolution(null, 0);
                (sink as IVsSolutionLoadEvents)?.OnAfterBackgroundSolutionLoadComplete(); // as the IDE does once the projects are loaded (2012 on)
            }
        }

        int IVsSolution.GetProjectEnum(uint grfEnumFlags, ref Guid rguidEnumOnlyThisType, out IEnumHierarchies ppenum) { throw new NotSupportedException(); }
        int IVsSolution.CreateProject(ref Guid rguidProjectType, string lpszMoniker, string lpszLocation, string lpszName, uint grfCreateFlags, ref Guid iidProject, out IntPtr ppProject) { throw new NotSupportedException(); }
        int IVsSolution.GenerateUniqueProjectName(string lpszRoot, out string pbstrProjectName) { throw new NotSupportedException(); }
        int IVsSolution.GetProjectOfGuid(ref Guid rguidProjectID, out IVsHierarchy ppHierarchy) { throw new NotSupportedException(); }
        int IVsSolution.GetGuidOfProject(IVsHierarchy pHierarchy, out Guid pguidProjectID) { throw new NotSupportedException(); }
        int IVsSolution.GetSolutionInfo(out string pbstrSolutionDirectory, out string pbstrSolutionFile, out string pbstrUserOptsFile)
        {
            pbstrSolutionFile = solution.FullName;
            pbstrSolutionDirectory = solution.IsOpen ? Path.GetDirectoryName(solution.FullName) + Path.DirectorySeparatorChar : string.Empty;
            pbstrUserOptsFile = string.Empty;
            return 0;
        }
        int IVsSolution.AdviseSolutionEvents(IVsSolutionEvents pSink, out uint pdwCookie)
        {
            pdwCookie = ++lastCookie;
            sinks[pdwCookie] = pSink;
            return 0;
        }
        int IVsSolution.UnadviseSolutionEvents(uint dwCookie)
        {
            sinks.Remove(dwCookie);
            return 0;
        }
        int IVsSolution.SaveSolutionElement(uint grfSaveOpts, IVsHierarchy pHier, uint docCookie) { throw new NotSupportedException(); }
        int IVsSolution.CloseSolutionElement(uint grfCloseOpts, IVsHierarchy pHier, uint docCookie) { throw new NotSupportedException(); }
        int IVsSolution.GetProjectOfProjref(string pszProjref, out IVsHierarchy ppHierarchy, out string pbstrUpdatedProjref, VSUPDATEPROJREFREASON[] puprUpdateReason) { throw new NotSupportedException(); }
        int IVsSolution.GetProjrefOfProject(IVsHierarchy pHierarchy, out string pbstrProjref) { throw new NotSupportedException(); }
        int IVsSolution.GetProjectInfoOfProjref(string pszProjref, int propid, out object pvar) { throw new NotSupportedException(); }
        int IVsSolution.AddVirtualProject(IVsHierarchy pHierarchy, uint grfAddVPFlags) { throw new NotSupportedException(); }
        int IVsSolution.GetItemOfProjref(string pszProjref, out IVsHierarchy ppHierarchy, out uint pitemid, out string pbstrUpdatedProjref, VSUPDATEPROJREFREASON[] puprUpdateReason) { throw new NotSupportedException(); }
        int IVsSolution.GetProjrefOfItem(IVsHierarchy pHierarchy, uint itemid, out string pbstrProjref) { throw new NotSupportedException(); }
        int IVsSolution.GetItemInfoOfProjref(string pszProjref, int propid, out object pvar) { throw new NotSupportedException(); }
        int IVsSolution.GetProjectOfUniqueName(string pszUniqueName, out IVsHierarchy ppHierarchy)
        {
            ppHierarchy = null;
            foreach (Project project in solution.Projects)
            {
                if (string.Equals(project.UniqueName, pszUniqueName, StringComparison.OrdinalIgnoreCase) || string.Equals(project.FullName, pszUniqueName, StringComparison.OrdinalIgnoreCase))
                {
                    ppHierarchy = new StandInHierarchy(project);
                }
            }
            return ppHierarchy == null ? InvalidArgument : 0;
        }
        int IVsSolution.GetUniqueNameOfProject(IVsHierarchy pHierarchy, out string pbstrUniqueName) { throw new NotSupportedException(); }
        int IVsSolution.GetProperty(int propid, out object pvar)
        {
            pvar = null;
            if (propid == (int)__VSPROPID.VSPROPID_IsSolutionOpen)
            {
                pvar = solution.IsOpen;
            }
            else if (propid == (int)__VSPROPID.VSPROPID_ProjectCount)
            {
                pvar = solution.Count;
            }
            else if (propid == (int)__VSPROPID.VSPROPID_SolutionBaseName)
            {
                pvar = Path.GetFileNameWithoutExtension(solution.FullName);
            }
            return pvar == null ? NotImplemented : 0;
        }
        int IVsSolution.SetProperty(int propid, object var) { throw new NotSupportedException(); }
        int IVsSolution.OpenSolutionFile(uint grfOpenOpts, string pszFilename) { throw new NotSupportedException(); }
        int IVsSolution.QueryEditSolutionFile(out uint pdwEditResult) { throw new NotSupportedException(); }
        int IVsSolution.CreateSolution(string lpszLocation, string lpszName, uint grfCreateFlags) { throw new NotSupportedException(); }
        int IVsSolution.GetProjectFactory(uint dwReserved, Guid[] pguidProjectType, string pszMkProject, out IVsProjectFactory ppProjectFactory) { throw new NotSupportedException(); }
        int IVsSolution.GetProjectTypeGuid(uint dwReserved, string pszMkProject, out Guid pguidProjectType) { throw new NotSupportedException(); }
        int IVsSolution.OpenSolutionViaDlg(string pszStartDirectory, int fDefaultToAllProjectsFilter) { throw new NotSupportedException(); }
        int IVsSolution.AddVirtualProjectEx(IVsHierarchy pHierarchy, uint grfAddVPFlags, ref Guid rguidProjectID) { throw new NotSupportedException(); }
        int IVsSolution.QueryRenameProject(IVsProject pProject, string pszMkOldName, string pszMkNewName, uint dwReserved, out int pfRenameCanContinue) { throw new NotSupportedException(); }
        int IVsSolution.OnAfterRenameProject(IVsProject pProject, string pszMkOldName, string pszMkNewName, uint dwReserved) { throw new NotSupportedException(); }
        int IVsSolution.RemoveVirtualProject(IVsHierarchy pHierarchy, uint grfRemoveVPFlags) { throw new NotSupportedException(); }
        int IVsSolution.CreateNewProjectViaDlg(string pszExpand, string pszSelect, uint dwReserved) { throw new NotSupportedException(); }
        int IVsSolution.GetVirtualProjectFlags(IVsHierarchy pHierarchy, out uint pgrfAddVPFlags) { throw new NotSupportedException(); }
        int IVsSolution.GenerateNextDefaultProjectName(string pszBaseName, string pszLocation, out string pbstrProjectName) { throw new NotSupportedException(); }
        int IVsSolution.GetProjectFilesInSolution(uint grfGetOpts, uint cProjects, string[] rgbstrProjectNames, out uint pcProjectsFetched) { throw new NotSupportedException(); }
        int IVsSolution.CanCreateNewProjectAtLocation(int fCreateNewSolution, string pszFullProjectFilePath, out int pfCanCreate) { throw new NotSupportedException(); }
    }
}
