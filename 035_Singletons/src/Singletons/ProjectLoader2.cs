/*
 * Collects a project and the unparsed projects it references into a shared dictionary keyed by
 * name, then parses everything queued in one batch. The reference walk recurses through the
 * solution. AddProjectAndReferences fills the dictionary, and ParseAllProjects drains it.
 * ParseAllProjects parses each unparsed entry using the current profile's language and reports
 * progress through the status bar. It always clears the queue in a finally block. Because
 * GetInstance returns one shared object, separate callers can queue projects before a single parse
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;

namespace Singletons
{
    internal sealed class ProjectLoader2
    {
        /// <summary>
        /// Created on the first GetInstance call and reused after that.
        /// </summary>
        private static ProjectLoader2 instance;
        /// <summary>
        /// Holds the pending projects, keyed by project name. It is filled by
        /// AddProjectAndReferences and emptied at the end of every ParseAllProjects call that finds
        /// entries.
        /// </summary>
        private ProjectDictionary dictionary = new ProjectDictionary();

        public ProjectLoader2() { }
        /// <summary>
        /// The first call creates the instance, and later calls return that same object, so
        /// projects queued by one caller are still there for the next.
        /// </summary>
        public static ProjectLoader2 GetInstance()
        {
            if (instance == null)
                instance = new ProjectLoader2();
            return instance;
        }

        public void AddProjectAndReferences(IProject project)
        {
           

            // The result always starts with the given project itself, even if it is already
            // parsed, followed by its unparsed direct and transitive references.
            ICollection<IProject> referecedProjectList = GetReferencedParsedProjects(project);
            if (referecedProjectList != null)
            {
                foreach (IProject referencProject in referecedProjectList)
                {
                    string projectstr = referencProject.Name;
                    // Names already queued are skipped, so adding the same project twice leaves a
                    // single entry.
                    if (!this.dictionary.Contains(projectstr))
                    {
                        // Takes the same lock that ParseAllProjects holds while it copies and
                        // clears the dictionary.
                        lock (this.dictionary)
                            this.dictionary.Add(projectstr, referencProject);
                    }
                }
            }
        }

        public void ParseAllProjects()
        {
            bool mayRebuildProjectTree = false;
            ICollection<IProject> projects;
            // Returns immediately when nothing is queued, so the status bar and progress monitor
            // are left untouched.
            if (this.dictionary == null || this.dictionary.Count <= 0) return;
            lock (this.dictionary)
            {
                // The entries are copied into a separate collection before the loop, so iteration
                // does not run over the dictionary that the finally block clears.
                IProject[] projectArray = this.dictionary.GetArray();
                if (projectArray != null)
                    projects = new Collection<IProject>(this.dictionary.GetArray());
                else
                    projects = new Collection<IProject>();

                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                bool showFiles = propertyService.GetProperty("PlaceMessagesToOutputWindow", false);

                IStatusBarService statusBar = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
                IDoubleProgressMonitor progressMonitor = statusBar.ProgressMonitor;

                try
                {
                    // Independent is used when no profile service is registered.
                    Languages language = Languages.Independent;

                    IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));

                    if (profileService != null)
                    {
                        language = profileService.GetProfileLanguages(profileService.CurrentIRProfile);
                    }

                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    foreach (IProject projectToParse in projects)
                    {
                        // Projects that were parsed after being queued are skipped, and only
                        // actual parsing sets the refresh flag.
                        if (!projectToParse.WasParsed)
                        {
                            mayRebuildProjectTree = true;
                            parserService.ParseProject(projectToParse, language, progressMonitor, showFiles);
                        }
                    }
                }
                finally
                {
                    // This block runs whether parsing succeeds or throws. A failed batch is
                    // therefore still dropped from the queue and not retried on the next call.
                    MemoryUtil.CollectAll();
                    if (progressMonitor != null)
                    {
                        progressMonitor.TotalDone();
                        progressMonitor.Done();
                    }
                    statusBar.Message = "Ready";
                    this.dictionary.Clear();
                }
            }
            // Runs after the lock is released. It is only reached when no exception escaped and at
            // least one project was parsed.
            if (mayRebuildProjectTree)
            {
                RunningDocumentWatcher.GetInstance().RefreshReviewState(false);
            }
        }

        private Collection<IProject> GetReferencedParsedProjects(IProject project)
        {
            Collection<IProject> parsedProject = new Collection<IProject>();
            parsedProject.Add(project);
            // This dictionary is shared across the whole recursion. Each project is added once
            // even when reached by several paths, and reference cycles terminate.
            IDictionary<string, IProject> references = new Dictionary<string, IProject>();
            GetReferencedParsedProjects(references, project.ReferencedProjects, project.Solution);
            if (references.Values != null)
            {
                foreach (IProject refProject in references.Values)
                {
                    if (!refProject.WasParsed)
                    {
                        parsedProject.Add(refProject);
                    }
                }
            }
            return parsedProject;
        }

        /// <summary>
        /// Walks the references depth first and resolves each name against the solution. Unparsed
        /// projects not yet seen are added and their own references are walked. Names that resolve
        /// to nothing are skipped, and a null solution or reference set adds nothing.
        /// </summary>
        private void GetReferencedParsedProjects(IDictionary<string, IProject> list, ProjectReferenceDictionary referencedProjects, ISolution solution)
        {
            if (solution == null) return;
            if (referencedProjects == null) return;
            foreach (IProjectReference projectReference in referencedProjects.Values)
            {
                string refProjectName = projectReference.Name;
                IProject referencedProject = solution.GetProjectByProjectName(refProjectName);

                if (referencedProject != null)
                {
                    // An already-parsed project is not descended into, so projects reachable only
                    // through it are not collected.
                    if (!referencedProject.WasParsed)
                    {
                        // Example: A references B and C, and both reference D. D is added while
                        // walking B, and this check skips it when it is reached again through C.
                        if (!list.ContainsKey(refProjectName))
                        {
                            list.Add(refProjectName, referencedProject);
                            GetReferencedParsedProjects(list, referencedProject.ReferencedProjects, solution);
                        }
                    }

                }
            }
        }
    }
}
