/*
 * Runs analysis on the file open in the active editor, but only when that file belongs to a
 * project of the loaded solution. CommandStatus sets the command's visibility and enabled state
 * from two solution property reads, the solution's project count and whether the active document
 * resolves to a project file. ProcessMessage runs the analysis on that same file. Both rely on
 * GetCurrentFile, which walks from the DTE active document to its project item and containing
 * project, then finds the matching loaded project and file. Services are fetched from
 * ServiceManager on every call, so no state is kept between calls.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using Document = EnvDTE.Document;
using Project = EnvDTE.Project;
using ProjectItem = EnvDTE.ProjectItem;
using TextDocument = EnvDTE.TextDocument;

namespace Analysis
{
    internal sealed class ProjectFileCommand : AnalyzeFileCommand2
    {
        public ProjectFileCommand()
        {
            windowHandleValue = 8776u;
        }

        /// <summary>
        /// The result is a ladder of checks. With no package service, no flags are set. If the
        /// boolean property is false, or the integer property is 0 or less, the command is
        /// invisible but supported.
        /// </summary>
        public override OLECMDF CommandStatus()
        {
            {
                IPackageService vsPackage = ServiceManager.Services.GetService(typeof(IPackageService)) as IPackageService;
                if (vsPackage != null)
                {
                    IVsSolution solution = vsPackage.GetService(typeof(IVsSolution)) as IVsSolution;
                    if (SolutionPropertyReader.GetSolutionBoolProperty(solution))
                    {
                        if (SolutionPropertyReader.GetSolutionIntProperty(solution) > 0)
                        {
                            IProjectService visualStudio = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                            // An open solution with no projects gives no flags at all, which
                            // differs from the invisible case above.
                            if (visualStudio.CurrentOpenSolution == null || visualStudio.CurrentOpenSolution.Projects == null || visualStudio.CurrentOpenSolution.Projects.Count <= 0)
                            {
                                return default(OLECMDF);
                            }
                            IAmbienceAddInService service = ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
                            if (service != null)
                            {
                                IProjectFile currentFile = GetCurrentFile(service.ApplicationObject);
                                if (currentFile != null)
                                {
                                    // The command text is set before the IsAnalysisAllowed check,
                                    // so the text is updated even when the check returns no flags.
                                    NativeMethods.SetCommandText(objectHandleValue, AnalyzeFileText);
                                    // When IsAnalysisAllowed returns true, no flags are returned.
                                    // Otherwise the command is enabled and supported.
                                    if (IsAnalysisAllowed())
                                    {
                                        return default(OLECMDF);
                                    }
                                    return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                                }
                                // There is no resolvable file, for example with no document open.
                                // The command stays supported but not enabled, so it appears
                                // without being usable.
                                NativeMethods.SetCommandText(objectHandleValue, AnalyzeFileText);
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                            return default(OLECMDF);
                        }
                    }
                    return OLECMDF.OLECMDF_INVISIBLE | OLECMDF.OLECMDF_SUPPORTED;
                }
                return default(OLECMDF);
            }
        }

        /// <summary>
        /// pvaIn and pvaOut are not read. Nothing happens unless a current file resolves, and then
        /// exactly that one file is analyzed.
        /// </summary>
        public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
        {
            IAmbienceAddInService addInService = ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;
            if (addInService != null)
            {
                IProjectFile projectFile = GetCurrentFile(addInService.ApplicationObject);
                if (projectFile != null)
                {
                    RunAnalysis(new[] { projectFile }, false);
                }
            }
        }

        /// <summary>
        /// Returns null as soon as any step fails, so callers only need a single null check.
        /// </summary>
        private IProjectFile GetCurrentFile(EnvDTE._DTE dte)
        {
            if (dte != null)
            {
                Document doc = null;
                try
                {
                    // Any exception from reading ActiveDocument is swallowed, which leaves doc
                    // null and the result null.
                    doc = dte.ActiveDocument;
                }
                catch
                {
                }
                if (doc != null)
                {
                    ProjectItem projectItem = null;
                    // Only documents that expose a TextDocument object qualify. Any other document
                    // gives null here and ends the lookup.
                    TextDocument textDoc = doc.Object("TextDocument") as TextDocument;
                    if (textDoc != null)
                    {
                        try
                        {
                            // An ArgumentException is treated as the document having no project
                            // item.
                            projectItem = doc.ProjectItem;
                        }
                        catch (ArgumentException)
                        {
                        }
                        if (projectItem != null)
                        {
                            Project project = null;
                            try
                            {
                                // A COMException is treated as the item having no containing
                                // project.
                                project = projectItem.ContainingProject;
                            }
                            catch (System.Runtime.InteropServices.COMException)
                            {
                            }
                            if (project != null)
                            {
                                IProjectService projService = ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;
                                if (projService.CurrentOpenSolution != null)
                                {
                                    // The DTE project is matched to the loaded project by its
                                    // file name, and the file then by the document's full path;
                                    // either lookup may give null.
                                    IProject p = projService.CurrentOpenSolution.Projects[project.FullName];
                                    if (p != null)
                                    {
                                        // The file indexer is keyed by the document's full path. A
                                        // document whose path is not among the project's files
                                        // gives null.
                                        return p.ProjectFiles[doc.FullName];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
