/*
 * Parses solution projects on demand and shows a progress dialog while the thread service loads
 * them. ParseCompilationUnit is the entry point. When a solution is open and cu's project is
 * unparsed, it checks whether some class or interface type has a base other than System.Object. If
 * so, it collects that project plus the unparsed projects it transitively references, shows the
 * dialog and loads them by name through ParseProjects. ShowProgress, the parse methods,
 * CloseProgress and AskToContinue all use one dialog field, so ShowProgress must run before
 * ParseSolution or ParseProjects. A cancel press sets the AssemblerService abort flag, and
 * AskToContinue either clears that flag or tears down the dialog and throws
 * OperationCanceledException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.Gui;
using TalreLio.GhostDoc.Platform;
using TalreLio.Parser.Services;

namespace DocComments
{
    internal class SolutionParserService : ParserService
    {
        public SolutionParserService()
        {
        }

        /// <summary>
        /// Win32 GWL_HWNDPARENT index; used with SetWindowLong, it sets a window's owner.
        /// </summary>
        private const int GwlHwndParent = -8;

        /// <summary>
        /// Set by ShowProgress and reset to null only in AskToContinue; ParseSolution and
        /// ParseProjects require it to be set.
        /// </summary>
        private AnalysisProgressForm analysisProgressDialog = null;

        /// <summary>
        /// Returns without work when no solution is open, when TypesFirstLineEmpty is false or when
        /// cu has no project; a null cu makes TypesFirstLineEmpty return false, so cu.Project is
        /// not read for it.
        /// </summary>
        internal void ParseCompilationUnit(IWin32Window owner, ICompilationUnit cu)
        {
            IProjectService projectService =
                (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService.CurrentOpenSolution != null)
            {
                if (!TypesFirstLineEmpty(cu) || cu.Project == null)
                {
                    return;
                }

                LoadDepedentProjects(owner, cu.Project);
            }
        }

        /// <summary>
        /// Any exception while creating or showing the dialog is logged through
        /// IHandledExceptionService and swallowed, so the field may keep its earlier value or hold
        /// a dialog that was never shown.
        /// </summary>
        internal void ShowProgress(IWin32Window owner, bool showToolstrip, bool allowCancel)
        {
            try
            {
                this.analysisProgressDialog = new AnalysisProgressForm(VsPackage.AboutBoxIcon);
                this.analysisProgressDialog.CancelPressed += OnCancelDialogPressed;
                if (owner != null)
                {
                    PopupPlacement.SetWindowLong(this.analysisProgressDialog.Handle,
                                                 GwlHwndParent,
                                                 owner.Handle);
                }

                if (allowCancel)
                {
                    this.analysisProgressDialog.EnableCancel = true;
                }

                // Lets the UI process pending messages before the caller starts blocking work.
                Application.DoEvents();

                // With showToolstrip false, the dialog is created and wired up but stays hidden.
                if (showToolstrip)
                {
                    this.analysisProgressDialog.Show();
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService exceptionService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));
                exceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Hides, then closes the dialog, but unlike AskToContinue it keeps the field set and the
        /// CancelPressed handler attached.
        /// </summary>
        internal void CloseProgress()
        {
            if (this.analysisProgressDialog != null)
            {
                this.analysisProgressDialog.Hide();
                this.analysisProgressDialog.Close();
            }
        }

        internal void ParseSolution(ISolution solution)
        {
            IThreadService threadService =
                (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
            // Cancel is enabled only after the load threads finish, even when ShowProgress
            // disallowed it.
            threadService.RunSolutionLoadThread(solution, Languages.All);
            // Pumps messages once before WaitForThreadsFinished blocks this thread.
            Application.DoEvents();
            threadService.WaitForThreadsFinished();
            // Needs ShowProgress to have created the dialog first.
            this.analysisProgressDialog.EnableCancel = true;
        }

        /// <summary>
        /// Resolves each name in the open solution, loads the projects it finds on the thread
        /// service and blocks until they finish; a null array loads an empty collection, and a
        /// non-null array needs an open solution.
        /// </summary>
        internal void ParseProjects(string[] projectsToLoad)
        {
            Collection<IProject> projects = new Collection<IProject>();

            if (projectsToLoad != null)
            {
                IProjectService projectService =
                    (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                foreach (string projectName in projectsToLoad)
                {
                    IProject project = null;

                    // When project names repeat, the strings are looked up as unique names, which
                    // is what LoadDepedentProjects passes in that case.
                    if (projectService.CurrentOpenSolution.HasProjectNameDuplicates())
                    {
                        project = projectService.CurrentOpenSolution.GetProjectByProjectUniqueName(projectName);
                    }
                    else
                    {
                        project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
                    }

                    // Names that resolve to no project are dropped without notice.
                    if (project != null)
                    {
                        projects.Add(project);
                    }
                }
            }

            IThreadService threadService =
                        (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
            threadService.RunProjectsLoadThread(projects, Languages.All);
            Application.DoEvents();
            threadService.WaitForThreadsFinished();
            this.analysisProgressDialog.EnableCancel = true;
        }

        /// <summary>
        /// Counts 1 start step, 6 more when cancelling is allowed, and 1 finished step, giving 8
        /// with cancelling and 2 without.
        /// </summary>
        internal int EstimateBaseSteps(bool allowCancelling)
        {
            int progressDialogSteps = 0;
            progressDialogSteps = 1;

            if (allowCancelling)
            {
                progressDialogSteps += 1;
                progressDialogSteps += 1;
                progressDialogSteps += 1;
                progressDialogSteps += 1;
                progressDialogSteps += 1;
                progressDialogSteps += 1;
            }

            // finished
            progressDialogSteps += 1;

            return (progressDialogSteps);
        }

        /// <summary>
        /// Sums progress steps from project file counts plus fixed steps per project and per run; a
        /// null solution gives 1 + 1 = 2.
        /// </summary>
        internal int EstimateWorkSteps(ISolution solution, string[] projectsToLoad, bool allowCancelling)
        {
            int progressDialogSteps = 0;
            progressDialogSteps = 1;

            if (solution != null)
            {
                if (projectsToLoad != null)
                {
                    IProjectService projectService =
                        (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                    foreach (string projectName in projectsToLoad)
                    {
                        IProject projectData = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
                        if (projectData != null)
                        {
                            if (projectData.ProjectFiles != null)
                            {
                                progressDialogSteps += projectData.ProjectFiles.Count;
                            }

                            if (allowCancelling)
                            {
                                progressDialogSteps++;
                                progressDialogSteps++;
                                progressDialogSteps++;
                                progressDialogSteps++;
                                progressDialogSteps++;
                            }
                        }
                    }

                    // Without cancelling, each listed name adds one step whether it resolved or
                    // not: two names with 3 and 4 files give 1 + 3 + 4 + 2 + 1 = 11.
                    if (!allowCancelling)
                    {
                        progressDialogSteps += projectsToLoad.Length;
                    }

                    // With cancelling, each resolved project adds 5 and the run adds 5 more, so
                    // the same two projects give 1 + (3 + 5) + (4 + 5) + 5 + 1 = 24.
                    if (allowCancelling)
                    {
                        progressDialogSteps++;
                        progressDialogSteps++;
                        progressDialogSteps++;
                        progressDialogSteps++;
                        progressDialogSteps = IncrementSteps(progressDialogSteps);
                    }
                }
                else
                {
                    // Whole-solution branch: with cancelling the total is 1 + 1 + files + 5 per
                    // project + 4 + 1, so one 10-file project gives 22; without cancelling it is 1
                    // + 10 + 1 = 12.
                    if (allowCancelling)
                    {
                        progressDialogSteps++;
                    }

                    ProjectListDictionary projects = solution.Projects;
                    if (projects != null)
                    {
                        for (int index = 0, total = projects.Count; index < total; index++)
                        {
                            IProject projectData = projects[index];
                            if (projectData.ProjectFiles != null)
                            {
                                progressDialogSteps += projectData.ProjectFiles.Count;
                            }

                            if (allowCancelling)
                            {
                                progressDialogSteps++;
                                progressDialogSteps++;
                                progressDialogSteps++;
                                progressDialogSteps++;
                                progressDialogSteps++;
                            }
                        }
                    }

                    if (allowCancelling)
                    {
                        progressDialogSteps++;
                        progressDialogSteps++;
                        progressDialogSteps++;
                        progressDialogSteps = IncrementSteps(progressDialogSteps);
                    }
                }
            }

            // finished
            progressDialogSteps += 1;

            return (progressDialogSteps);
        }

        /// <summary>
        /// Returns steps plus one.
        /// </summary>
        private int IncrementSteps(int steps)
        {
            steps++;
            return steps;
        }

        /// <summary>
        /// Asks solutionErrorsText as a question over the progress dialog; a true answer disposes
        /// of the dialog and aborts by exception, and a false answer clears the abort flag.
        /// </summary>
        internal void AskToContinue(string solutionErrorsText)
        {
            IMessageService messageService =
                (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));

            if (messageService.AskQuestion(this.analysisProgressDialog,
                solutionErrorsText,
                GhostDoc.VersionIndependentName))
            {
                if (this.analysisProgressDialog != null)
                {
                    // Unhooks the handler, then closes and clears the dialog; this is the only
                    // place the field goes back to null.
                    this.analysisProgressDialog.CancelPressed -= OnCancelDialogPressed;
                    this.analysisProgressDialog.Close();
                    this.analysisProgressDialog = null;
                }

                // Lets the closed dialog leave the screen before the exception unwinds the caller.
                Application.DoEvents();
                // The exception carries the cancellation to the caller; its message is empty.
                throw new OperationCanceledException(string.Empty);
            }

            AssemblerService assemblerService =
                (AssemblerService)ServiceManager.Services.GetService(typeof(AssemblerService));
            if (assemblerService != null)
            {
                // Clears any abort set by an earlier cancel press, so processing goes on after a
                // false answer.
                assemblerService.SetIsAborted(false);
            }
        }

        /// <summary>
        /// Sets the abort flag only when AssemblerService is registered, and leaves e.Cancel
        /// unchanged.
        /// </summary>
        private void OnCancelDialogPressed(object sender, CancelEventArgs e)
        {
            AssemblerService assemblerService =
                (AssemblerService)ServiceManager.Services.GetService(typeof(AssemblerService));
            if (assemblerService != null)
            {
                assemblerService.SetIsAborted(true);
            }
        }

        /// <summary>
        /// Returns true only when cu is not null, its project is missing or unparsed, and
        /// TypesTable holds an IClassInterface with more than one base type or with a single base
        /// type other than System.Object; types with null or empty BaseTypes are skipped. For
        /// example, a class whose only base is System.Object gives false, and one whose only base
        /// is IDisposable gives true.
        /// </summary>
        private bool TypesFirstLineEmpty(ICompilationUnit cu)
        {
            if (cu != null)
            {
                if (cu.Project != null)
                {
                    if (cu.Project.WasParsed)
                    {
                        return false;
                    }
                }

                if (cu.TypesTable != null)
                {
                    for (int index = 0, total = cu.TypesTable.Count; index < total; index++)
                    {
                        IClassInterface type = cu.TypesTable[index] as IClassInterface;
                        if (type != null)
                        {
                            if (type.BaseTypes != null)
                            {
                                if (type.BaseTypes.Count <= 1)
                                {
                                    if (type.BaseTypes.Count != 1)
                                    {
                                        continue;
                                    }

                                    // Case-sensitive, culture-sensitive comparison against the
                                    // exact full name.
                                    if (string.Compare(
                                        type.BaseTypes[0].FullyQualifiedName,
                                        "System.Object",
                                        false) == 0)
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

        private void LoadDepedentProjects(IWin32Window owner, IProject project)
        {
            Collection<IProject> projects = GetDependentProjects(project);
            if (projects == null || projects.Count == 0)
            {
                return;
            }

            string[] projectsToLoad = new string[projects.Count];

            IProjectService projectService =
                (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            bool hasDuplicates = projectService.CurrentOpenSolution.HasProjectNameDuplicates();

            for (int index = 0; index < projects.Count; index++)
            {
                IProject dependency = projects[index];
                // Names follow the same duplicates rule that ParseProjects uses for lookup, so
                // each entry resolves back to its project.
                projectsToLoad[index] = hasDuplicates ? dependency.UniqueName : dependency.Name;
            }

            IDoubleProgressMonitor monitor = null;

            IStatusBarService statusBarService =
                (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
            if (statusBarService != null)
            {
                monitor = statusBarService.ProgressMonitor;
            }

            // Shows the dialog without cancel; ParseProjects enables cancel only after loading
            // ends.
            ShowProgress(owner, true, false);

            if (monitor != null)
            {
                // Workload is the total file count: projects with 5 and 7 files begin the monitor
                // at 12.
                int workload = 0;
                foreach (IProject dependency in projects)
                {
                    if (dependency.ProjectFiles != null)
                    {
                        workload += dependency.ProjectFiles.Count;
                    }
                }

                monitor.TotalBeginProgress(workload);
            }

            ParseProjects(projectsToLoad);

            if (monitor != null)
            {
                // Ends both levels of status-bar progress.
                monitor.Done();
                monitor.TotalDone();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Returns project first, then each unparsed project reached through its references, in the
        /// map's enumeration order; project itself is included even if already parsed.
        /// </summary>
        private Collection<IProject> GetDependentProjects(IProject project)
        {
            Collection<IProject> dependencies = new Collection<IProject>();
            dependencies.Add(project);

            IDictionary<string, IProject> transProjectMap = new Dictionary<string, IProject>();
            BuildTransProjectMap(transProjectMap, project.ReferencedProjects, project.Solution);

            if (transProjectMap.Values != null)
            {
                foreach (IProject dependency in transProjectMap.Values)
                {
                    dependencies.Add(dependency);
                }
            }

            return dependencies;
        }

        /// <summary>
        /// Walks references depth first, keyed by reference name. Unresolved or already parsed
        /// projects are skipped and their own references are not followed. The first project stored
        /// under a name is kept, but the walk still recurses into a reference already in the map.
        /// </summary>
        private void BuildTransProjectMap(
            IDictionary<string, IProject> transProjectMap,
            ProjectReferenceDictionary references,
            ISolution solution)
        {
            if (solution == null)
            {
                return;
            }

            if (references == null)
            {
                return;
            }

            foreach (IProjectReference reference in references.Values)
            {
                string projectName = reference.Name;
                IProject project = solution.GetProjectByProjectName(projectName);
                if (project == null)
                {
                    continue;
                }

                if (project.WasParsed)
                {
                    continue;
                }

                if (!transProjectMap.ContainsKey(projectName))
                {
                    transProjectMap[projectName] = project;
                }

                BuildTransProjectMap(
                    transProjectMap,
                    project.ReferencedProjects,
                    solution);
            }
        }
    }
}
