/*
 * Decides whether a Visual Studio menu command for analyzing the active document is hidden, greyed
 * or enabled, and runs that analysis. GetStatus checks, in order, for a package service, a
 * solution with projects that is open in both the shell and the project service, and an add-in
 * service that exposes its automation object. Execute repeats only the add-in and file checks.
 * Both methods use GetProjectFile, which walks from the DTE active document to its containing
 * project and looks up the project and the file in the project service's current solution. All
 * services come from the shared ServiceManager registry.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using EnvDTE;
using EnvDTE80;

namespace Singletons
{
internal sealed class ActiveDocumentCommand : CommandBase
{

    public ActiveDocumentCommand()
    {
        CommandId = 8776;
    }



        [System.Runtime.CompilerServices.SpecialName]
        override public Microsoft.VisualStudio.OLE.Interop.OLECMDF GetStatus()
    {
        // Without the package service the shell solution can't be queried, so control falls to the
        // final return of 0, meaning no flags.
        IPackageService packageService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IPackageService)) as IPackageService;

        if (packageService != null)
        {
            Microsoft.VisualStudio.Shell.Interop.IVsSolution solution = packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsSolution)) as Microsoft.VisualStudio.Shell.Interop.IVsSolution;

            // If no solution is open, or the shell reports no projects, control reaches the
            // INVISIBLE | SUPPORTED return below, which hides the menu item.
            if (SolutionHelper.IsSolutionOpen(solution))
            {
                if (SolutionHelper.GetProjectCount(solution) > 0)
                {
                    IProjectService projectService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;

                    // The project service's solution is checked separately from the shell's; if it
                    // has no loaded projects, the result is 0 even though the shell counted
                    // projects.
                    if (projectService.CurrentOpenSolution != null &&
                        projectService.CurrentOpenSolution.Projects != null &&
                        projectService.CurrentOpenSolution.Projects.Count > 0)
                    {
                        IAmbienceAddInService ambienceAddInService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

                        if (ambienceAddInService != null)
                        {
                            IProjectFile file = GetProjectFile(ambienceAddInService.ApplicationObject);

                            if (file != null)
                            {
                                // The label is set before the flags are chosen, so each branch
                                // that finds the add-in service shows the same text.
                                ComResultChecker.SetText(MenuCommand, AnalyzeFileLabel);
                                if (CanAnalyze())
                                {
                                    return 0;
                                }
                                else
                                {
                                    return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
                                }
                            }
                            else
                            {
                                ComResultChecker.SetText(MenuCommand, AnalyzeFileLabel);
                                // SUPPORTED without ENABLED leaves the item visible but disabled
                                // when the active document has no matching project file.
                                return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    }

                    return 0;
                }
            }

            return Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_INVISIBLE | Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
        }

        return 0;
    }


    /// <summary>
    /// The two pointer arguments are not read. The single resolved file is wrapped in an array for
    /// RunAnalysis, and nothing runs when the service or the file is missing.
    /// </summary>
    override public void Execute(IntPtr a, IntPtr b)
    {
        IAmbienceAddInService ambienceAddInService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IAmbienceAddInService)) as IAmbienceAddInService;

        if(ambienceAddInService != null)
        {
            IProjectFile file = GetProjectFile(ambienceAddInService.ApplicationObject);

            if (file != null)
            {
                RunAnalysis(new IProjectFile[] { file }, false);
            }
        }
    }




    /// <summary>
    /// Returns null at the first missing link: no DTE, no active document, no TextDocument object,
    /// no project item, no containing project, no open solution or no matching project.
    /// </summary>
    private IProjectFile GetProjectFile(_DTE dte)
    {
        if (dte != null)
        {
            Document doc = null;
            // Any exception from reading ActiveDocument is swallowed and treated as having no
            // active document.
            try
            {
                doc = dte.ActiveDocument;
            }
            catch { }

            if (doc != null)
            {
                ProjectItem projectItem = null;
                // Only documents that yield a TextDocument object go on to the project lookup.
                TextDocument textDoc = (EnvDTE.TextDocument)doc.Object("TextDocument");

                if (textDoc != null)
                {
                    // An ArgumentException here and a COMException from ContainingProject below
                    // are both caught and leave the variable null.
                    try
                    {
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
                            project = projectItem.ContainingProject;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                        }

                        if (project != null)
                        {
                            IProjectService projectService = TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IProjectService)) as IProjectService;

                            if (projectService.CurrentOpenSolution != null)
                            {
                                // Both indexers are keyed by full path: the DTE project's FullName
                                // selects the project, and the document's FullName selects the
                                // file within it.
                                IProject currentProject = projectService.CurrentOpenSolution.Projects[project.FullName];

                                if (currentProject != null)
                                {
                                    return currentProject.ProjectFiles[doc.FullName];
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
