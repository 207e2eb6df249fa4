/*
 * Runs C# parsing for a whole solution, for a list of named projects, or for one compilation
 * unit's project plus its unparsed project references, while showing a progress form, and
 * estimates step counts for a progress bar. Every service is fetched from ServiceManager at the
 * point of use. The progressForm field is shared: ShowProgressForm creates it, ParseSolution and
 * ParseProjects enable its cancel button once their parse threads finish, and AskToAbort closes
 * and clears it when the user confirms. ParseCompilationUnit parses only when a solution is open,
 * the unit's project is not yet parsed and the unit declares a type deriving from something other
 * than System.Object. It then collects unparsed referenced projects recursively, names each by
 * unique name when the solution has duplicate names, and hands them to ParseProjects with
 * status-bar progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Platform;
using TalreLio.Parser.Services;
using TalreLio.Spelling.Services;

namespace DocumentationMaintenance
{
    internal class SolutionLoader : ParserService 
    {
        /// <summary>
        /// Index given to SetWindowLong; -8 selects the Win32 owner-window slot, so the progress
        /// form is owned by the caller's window.
        /// </summary>
        private const int GwlHwndParent = -8;

        private AnalysisProgressForm progressForm;

        public SolutionLoader()
        {
        }

        internal void ParseCompilationUnit(IWin32Window owner, ICompilationUnit compilationUnit)
        {
            if (((IProjectService) ServiceManager.Services.GetService(
                typeof (IProjectService))).CurrentOpenSolution != null)
            {
                // HasDerivedTypes returns false for a null unit or an already parsed project, so
                // both cases leave here before Project is used.
                if (!HasDerivedTypes(compilationUnit) || compilationUnit.Project == null)
                {
                    return;
                }
                ParseProjectWithReferences(owner, compilationUnit.Project);
            }
        }

        internal void ShowProgressForm(IWin32Window owner, bool activate, bool enableCancel)
        {
            // Any failure while creating or showing the form is logged through the
            // handled-exception service instead of thrown, so callers continue without a visible
            // form.
            try
            {
                // A new form replaces whatever reference progressForm held before.
                progressForm = new AnalysisProgressForm(VsPackage.IconResource400);
                progressForm.CancelPressed += OnCancelPressed;
                if (owner != null)
                {
                    // Reading progressForm.Handle creates the form's window, so the owner can be
                    // set before Show is called.
                    WindowHelper2.SetWindowLong(progressForm.Handle, GwlHwndParent, owner.Handle);
                }
                if (enableCancel)
                {
                    progressForm.EnableCancel = true;
                }
                progressForm.Show();
                // Pumps pending messages so the form paints before the caller starts blocking
                // work.
                Application.DoEvents();
                if (activate)
                {
                    progressForm.BringToFront();
                    progressForm.Focus();
                }
            }
            catch (Exception exception)
            {
                ((IHandledExceptionService) ServiceManager.Services.GetService(
                    typeof (IHandledExceptionService))).LogExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Brings the existing form forward and focuses it; the form stays open and the field keeps
        /// its value.
        /// </summary>
        internal void ReleaseProgressForm()
        {
            if (progressForm != null)
            {
                progressForm.BringToFront();
                progressForm.Focus();
            }
        }

        internal void ParseSolution(ISolution solution)
        {
            IThreadService threadService = (IThreadService) ServiceManager.Services.GetService(typeof (IThreadService));
            // Starts C# parsing of the solution on a worker thread, then blocks until all threads
            // finish; the single DoEvents call in between lets the UI process messages once.
            threadService.RunSolutionLoadThread(solution, Languages.CSharp);
            Application.DoEvents();
            threadService.WaitForThreadsFinished();
            if (progressForm != null)
            {
                // After parsing completes, the cancel button is turned on.
                progressForm.EnableCancel = true;
            }
        }

        internal void ParseProjects(string[] projectNames)
        {
            Collection<IProject> projects = new Collection<IProject>();
            if (projectNames != null)
            {
                IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(
                    typeof (IProjectService));
                foreach (string projectName in projectNames)
                {
                    IProject project = null;
                    // When names repeat in the solution, each entry is treated as a unique name,
                    // matching how ParseProjectWithReferences builds the array; names that resolve
                    // to no project are skipped, and a null or empty array still starts a load
                    // thread with an empty collection.
                    if (projectService.CurrentOpenSolution.HasProjectNameDuplicates())
                    {
                        project = projectService.CurrentOpenSolution.GetProjectByProjectUniqueName(projectName);
                    }
                    else
                    {
                        project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
                    }
                    if (project != null)
                    {
                        projects.Add(project);
                    }
                }
            }
            IThreadService threadService = (IThreadService) ServiceManager.Services.GetService(typeof (IThreadService));
            threadService.RunProjectsLoadThread(projects, Languages.CSharp);
            Application.DoEvents();
            threadService.WaitForThreadsFinished();
            if (progressForm != null)
            {
                progressForm.EnableCancel = true;
            }
        }

        /// <summary>
        /// Fixed count: 1 + 1 = 2 steps, or 1 + 5 + 1 + 1 = 8 when buildHelp is true.
        /// </summary>
        internal int EstimateWorkload(bool buildHelp)
        {
            int steps = 0;
            steps += 1;
            if (buildHelp)
            {
                steps += 5;
                steps += 1;
            }
            steps += 1;
            return steps;
        }

        /// <summary>
        /// Example with two named projects of 10 and 4 files: without help, 1 + 14 + 2 (one per
        /// name) + 1 = 18; with help, 1 + 14 + 5 × 2 + 4 + formats + 1, which is 31 when only the
        /// default HTML Help 1 format is on.
        /// </summary>
        internal int EstimateWorkload(ISolution solution, string[] projectNames, bool buildHelp)
        {
            int steps = 0;
            steps += 1;
            if (solution != null)
            {
                if (projectNames != null)
                {
                    IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(
                        typeof (IProjectService));
                    foreach (string projectName in projectNames)
                    {
                        // Resolves by plain project name even when the solution has duplicate
                        // names; names that match no project add nothing here but still count
                        // toward projectNames.Length when help is not built.
                        IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
                        if (project != null)
                        {
                            ProjectFileListDictionary projectFiles = project.ProjectFiles;
                            if (projectFiles != null)
                            {
                                steps += projectFiles.Count;
                            }
                            if (buildHelp)
                            {
                                steps += 5;
                            }
                        }
                    }
                    if (!buildHelp)
                    {
                        steps += projectNames.Length;
                    }
                    if (buildHelp)
                    {
                        steps += 4;
                        steps = AddHelpFileFormats(steps);
                    }
                }
                else
                {
                    // Whole-solution branch: building help adds 1 step up front, 5 per project and
                    // 3 at the end plus the formats, while every project adds its file count
                    // either way.
                    if (buildHelp)
                    {
                        steps += 1;
                    }
                    ProjectListDictionary projects = solution.Projects;
                    if (projects != null)
                    {
                        for (int count = projects.Count, index = 0; index < count; index++)
                        {
                            ProjectFileListDictionary projectFiles = projects[index].ProjectFiles;
                            if (projectFiles != null)
                            {
                                steps += projectFiles.Count;
                            }
                            if (buildHelp)
                            {
                                steps += 5;
                            }
                        }
                    }
                    if (buildHelp)
                    {
                        steps += 3;
                        steps = AddHelpFileFormats(steps);
                    }
                }
            }
            steps += 1;
            return steps;
        }

        /// <summary>
        /// Adds one step per enabled help output format; HTML Help 1 defaults to on and the other
        /// three to off, so 0 to 4 steps are added.
        /// </summary>
        private int AddHelpFileFormats(int steps)
        {
            SolutionPropertyService propertyService =
                (SolutionPropertyService) ServiceManager.Services.GetService(typeof (SolutionPropertyService));
            if (propertyService.GetProperty("HelpFileFormatHtmlHelp1", true))
            {
                steps++;
            }
            if (propertyService.GetProperty("HelpFileFormatVSIntelliSenseFile", false))
            {
                steps++;
            }
            if (propertyService.GetProperty("HelpFileFormatMSHelpViewer", false))
            {
                steps++;
            }
            if (propertyService.GetProperty("HelpFileFormatWebSite", false))
            {
                steps++;
            }
            return steps;
        }

        internal void AskToAbort(string question)
        {
            // The question dialog is owned by the progress form, which may be null here.
            if (((IMessageService) ServiceManager.Services.GetService(typeof (IMessageService))).AskQuestion(
                progressForm, question, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName))
            {
                // The handler is detached before Close so closing cannot raise CancelPressed
                // again.
                if (progressForm != null)
                {
                    progressForm.CancelPressed -= OnCancelPressed;
                    progressForm.Close();
                    progressForm = null;
                }
                Application.DoEvents();
                // Processing messages first lets the closed form disappear before the exception
                // unwinds the caller; a "no" answer instead clears the builder's building flag
                // below.
                throw new OperationCanceledException(string.Empty);
            }
            HelpDocumentationBuilder builder = (HelpDocumentationBuilder) ServiceManager.Services.GetService(
                typeof (HelpDocumentationBuilder));
            if (builder != null)
            {
                builder.SetIsBuilding(false);
            }
        }

        /// <summary>
        /// Cancel only sets the help builder's building flag to true; nothing in this class stops
        /// the parse threads.
        /// </summary>
        private void OnCancelPressed(object sender, CancelEventArgs args)
        {
            HelpDocumentationBuilder builder = (HelpDocumentationBuilder) ServiceManager.Services.GetService(
                typeof (HelpDocumentationBuilder));
            if (builder != null)
            {
                builder.SetIsBuilding(true);
            }
        }

        private bool HasDerivedTypes(ICompilationUnit compilationUnit)
        {
            if (compilationUnit != null)
            {
                IProject project = compilationUnit.Project;
                if (project != null)
                {
                    // An already parsed project makes this false, so ParseCompilationUnit does
                    // nothing for it.
                    if (project.WasParsed)
                    {
                        return false;
                    }
                }
                ClassBaseCollection types = compilationUnit.TypesTable;
                if (types != null)
                {
                    for (int count = types.Count, index = 0; index < count; index++)
                    {
                        IClassInterface type = types[index] as IClassInterface;
                        if (type != null)
                        {
                            if (type.BaseTypes != null)
                            {
                                // A type counts when it has two or more base types, or exactly one
                                // whose name is not "System.Object" under an ordinal compare;
                                // types with no base types, only System.Object, or a null
                                // BaseTypes list are passed over.
                                if (type.BaseTypes.Count <= 1)
                                {
                                    if (type.BaseTypes.Count != 1)
                                    {
                                        continue;
                                    }
                                    if (string.Compare(type.BaseTypes[0].FullyQualifiedName, "System.Object") == 0)
                                    {
                                        continue;
                                    }
                                }
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private void ParseProjectWithReferences(IWin32Window owner, IProject project)
        {
            // The list always starts with the given project itself, followed by its unparsed
            // references.
            Collection<IProject> projects = CollectProjectsToParse(project);
            if (projects == null || projects.Count == 0)
            {
                return;
            }
            string[] projectNames = new string[projects.Count];
            // Duplicate project names switch every entry to the unique name so ParseProjects
            // resolves the right project.
            bool hasDuplicates = ((IProjectService) ServiceManager.Services.GetService(typeof (IProjectService))).
                CurrentOpenSolution.HasProjectNameDuplicates();
            int index = 0;
            while (index < projects.Count)
            {
                IProject current = projects[index];
                projectNames[index] = hasDuplicates ? current.UniqueName : current.Name;
                index++;
            }
            IDoubleProgressMonitor progressMonitor = null;
            IStatusBarService statusBarService = (IStatusBarService) ServiceManager.Services.GetService(
                typeof (IStatusBarService));
            if (statusBarService != null)
            {
                progressMonitor = statusBarService.ProgressMonitor;
            }
            // Shown activated and without cancel; ParseProjects enables cancel once its threads
            // finish.
            ShowProgressForm(owner, true, false);
            if (progressMonitor != null)
            {
                // The overall progress total is the sum of file counts, e.g. projects with 5, 0
                // and 7 files give 12.
                int fileCount = 0;
                foreach (IProject current in projects)
                {
                    ProjectFileListDictionary projectFiles = current.ProjectFiles;
                    if (projectFiles != null)
                    {
                        fileCount += projectFiles.Count;
                    }
                }
                progressMonitor.TotalBeginProgress(fileCount);
            }
            ParseProjects(projectNames);
            if (progressMonitor != null)
            {
                progressMonitor.Done();
                progressMonitor.TotalDone();
                Application.DoEvents();
            }
        }

        private Collection<IProject> CollectProjectsToParse(IProject project)
        {
            Collection<IProject> projects = new Collection<IProject>();
            projects.Add(project);
            // Keyed by reference name, so a project reached through several references is added
            // only once.
            IDictionary<string, IProject> referencedProjects = new Dictionary<string, IProject>();
            CollectUnparsedReferences(referencedProjects, project.ReferencedProjects, project.Solution);
            if (referencedProjects.Values != null)
            {
                foreach (IProject referencedProject in referencedProjects.Values)
                {
                    projects.Add(referencedProject);
                }
            }
            return projects;
        }

        private void CollectUnparsedReferences(IDictionary<string, IProject> collected, ProjectReferenceDictionary references,
                                               ISolution solution)
        {
            if (solution != null)
            {
                if (references != null)
                {
                    // Referenced projects are resolved by name in the solution; references that
                    // resolve to no project, or to a parsed one, are skipped along with their own
                    // references.
                    foreach (IProjectReference reference in references.Values)
                    {
                        string referenceName = reference.Name;
                        IProject project = solution.GetProjectByProjectName(referenceName);
                        if (project != null)
                        {
                            if (!project.WasParsed)
                            {
                                // The key check keeps one entry per name; the recursion below
                                // still runs for each unparsed project reached.
                                if (!collected.ContainsKey(referenceName))
                                {
                                    collected.Add(referenceName, project);
                                }
                                CollectUnparsedReferences(collected, project.ReferencedProjects, solution);
                            }
                        }
                    }
                }
            }
        }
    }
}
