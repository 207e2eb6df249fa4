/*
 * Abstract serializable base for a solution that holds a name, a location, a size, a
 * miscellaneous-files project and a ProjectListDictionary of projects. Lookups walk the list by
 * index and compare names with case-sensitive ordinal equality, or index the dictionary by project
 * file name. Adding, renaming and removing projects, and renaming the solution, are left to
 * subclasses. Filtering and clearing are forwarded to each non-null project, and
 * GetAllProjectFiles merges every project's files into one new dictionary.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Core.Project {
    [Serializable]
    internal abstract class AbstractSolution : ISolution {
        protected string _name = string.Empty;
        protected string _location = string.Empty;
        /// <summary>
        /// Only readable through MiscFilesProject; nothing in this class assigns it, so it stays
        /// null unless a subclass sets it.
        /// </summary>
        protected IProject _miscFilesProject;
        protected ProjectListDictionary _projects = new ProjectListDictionary();
        protected long _size;

        protected AbstractSolution() {
        }

        public long Size {
            get { return _size; }
            set { _size = value; }
        }

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public string DisplayName {
            get {
                // Strips the extension and passes the rest to the string parser, so "Main.sln"
                // becomes the parsed value of "Main"; any exception from either step is swallowed
                // and the raw name is returned instead.
                if (_name != null) {
                    try {
                        if (Path.CanStripFileNameExtension(_name)) {
                            return StringParserService.GetStringValue(Path.StripFileNameExtension(_name));
                        }
                    }
                    catch (Exception) {
                    }
                }

                return _name;
            }
        }

        public string Location {
            get {
                // With no location set and exactly one project, the location falls back to that
                // project's base directory and is cached in _location, so later changes to the
                // project list do not update it; with zero or several projects it stays empty.
                if (string.IsNullOrEmpty(_location)) {
                    if (_projects != null) {
                        if (_projects.Count == 1) {
                            _location = _projects[0].BaseDirectory;
                        }
                    }
                }
                return _location;
            }
            set { _location = value; }
        }

        public IProject MiscFilesProject {
            get { return _miscFilesProject; }
        }

        public ProjectListDictionary Projects {
            get { return _projects; }
        }

        public abstract IProject AddProject(object projectIDEObject);

        public abstract void RenameProject(object projectIDEObject, string oldName);

        public abstract void RemoveProject(string projectFileName);

        public abstract void RenameSolution();

        public bool HasProjectNameDuplicates() {
            if (_projects != null) {
                // Keys use the default case-sensitive comparer, so "App" and "app" do not count as
                // duplicates; null projects are skipped.
                Dictionary<string, string> projectNames = new Dictionary<string, string>(_projects.Count);
                for (int i = 0, count = _projects.Count; i < count; i++) {
                    IProject project = _projects[i];
                    if (project != null) {
                        string projectName = project.Name;
                        if (projectNames.ContainsKey(projectName)) return true;
                        projectNames.Add(projectName, projectName);
                    }
                }
            }

            return false;
        }

        public IProject GetProjectByProjectName(string projectName) {
            for (int i = 0, count = _projects.Count; i < count; i++) {
                IProject project = _projects[i];
                // Returns the first project whose name matches exactly, or null when none does.
                if (string.Equals(project.Name, projectName)) {
                    return project;
                }
            }

            return null;
        }

        public IProject GetProjectByProjectUniqueName(string projectUniqueName) {
            if (_projects != null) {
                for (int i = 0, count = _projects.Count; i < count; i++) {
                    IProject project = _projects[i];
                    if (project != null) {
                        if (String.Equals(project.UniqueName, projectUniqueName)) {
                            return project;
                        }
                    }
                }
            }

            return null;
        }

        public void FilterProjectFilesByPatterns() {
            ISolutionPropertyService solutionOptionService =
                (ISolutionPropertyService) ServiceManager.Services.GetService(typeof (ISolutionPropertyService));
            if (solutionOptionService != null) {
                // The property is a '|'-separated list with empty entries dropped, so
                // "*.tmp||*.bak" yields two patterns; a missing service or empty property means
                // nothing is filtered.
                string patterns = solutionOptionService.GetProperty("ExcludeFilePatterns", string.Empty);
                if (!string.IsNullOrEmpty(patterns)) {
                    string[] splittedPatterns = patterns.Split(new[] {'|'},
                                                               StringSplitOptions.RemoveEmptyEntries);
                    if (splittedPatterns != null && splittedPatterns.Length > 0) {
                        if (_projects != null) {
                            for (int i = 0, count = _projects.Count; i < count; i++) {
                                IProject project = _projects[i];
                                if (project != null) {
                                    project.FilterProjectFilesByPatterns(splittedPatterns);
                                }
                            }
                        }
                    }
                }
            }
        }

        public ProjectFileListDictionary GetAllProjectFiles() {
            if (_projects != null) {
                ProjectFileListDictionary projectFiles = new ProjectFileListDictionary();
                for (int i = 0, count = _projects.Count; i < count; i++) {
                    // Projects whose ProjectFiles is null add nothing.
                    ProjectFileListDictionary p = _projects[i].ProjectFiles;
                    if (p != null) {
                        for (int j = 0, count2 = p.Count; j < count2; j++) {
                            IProjectFile pf = p[j];
                            // Entries are keyed by each file's full name.
                            projectFiles.Add(pf.FullName, pf, false);
                        }
                    }
                }
                // An empty dictionary comes back when there are no projects; null only when the
                // project list itself is null.
                return projectFiles;
            }
            return null;
        }

        public IProject GetProjectByProjectFileName(string projectFileName) {
            if (_projects != null) {
                if (projectFileName != null) {
                    // Looks the project up by its file name through the dictionary indexer; a null
                    // file name returns null without touching the indexer.
                    return _projects[projectFileName];
                }
            }
            return null;
        }

        public void Clear() {
            if (_projects != null) {
                for (int i = 0, count = _projects.Count; i < count; i++) {
                    IProject project = _projects[i];
                    if (project != null) {
                        // Each project is cleared while still reachable through the list, and only
                        // then is the list itself emptied.
                        project.Clear();
                    }
                }

                _projects.Clear();
            }
        }
    }
}
