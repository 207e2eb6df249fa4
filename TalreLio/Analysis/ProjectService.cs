/*
 * Keeps the analysis project model in step with Visual Studio project events: items added, renamed
 * or removed, directories renamed, and references added or removed. VsProjectService maps a DTE
 * project to a model project through the IDE project file name from the ambience service, then
 * updates that project's file or reference lists. Changed entries go on to ProjectEntryRegistrar,
 * the parser service or the reference service. Both rename paths share ReplaceProjectFileEntry,
 * which drops the old file's parse data, swaps in a new entry and parses it. PendingChange pairs a
 * file or reference with a JobState that selects what ApplyChange does to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using EnvDTE;

using VsWebSite;

using TalreLio.Core.Services;
using TalreLio.Core.Project;
using TalreLio.Core.Win32;

using TalreLio.CodeObjectModel.Reflection;
using Microsoft.VisualStudio.Shell.Interop;
using Languages = TalreLio.CodeObjectModel.Reflection.Languages;

namespace Analysis
{
    /// <summary>
    /// Handles Visual Studio project and reference events by updating the open solution's model
    /// through the base ProjectService members and services looked up from ServiceManager.
    /// </summary>
    internal sealed class VsProjectService : TalreLio.Core.Services.ProjectService
    {
        public VsProjectService()
        { }

        /// <summary>
        /// This property and the two lookups below forward to the base class unchanged; the event
        /// handlers call them through this.
        /// </summary>
        public override bool HasProjects
        {
            get { return base.HasProjects; }
        }

        public override IProjectFile GetProjectFileByFileName(string projectName, string fileName)
        {
            return base.GetProjectFileByFileName(projectName, fileName);
        }

        public override IProject GetProjectByName(string projectName)
        {
            return base.GetProjectByName(projectName);
        }

        /// <summary>
        /// Finds the model project that owns the DTE item, adds the item to it and registers each
        /// file the item covers. When the owning project is not in the model, the item may instead
        /// go to every project that imports the owner (see the kind checks below). Any other case
        /// adds nothing and raises no error.
        /// </summary>
        public override void AddProjectFileToProject(object projectItemObject)
        {
            ProjectItem projectItem = projectItemObject as ProjectItem;

            EnvDTE.Project containingProject = null;
            try
            {
                // Reading ContainingProject is a COM call; a COMException there ends the method
                // with nothing added.
                containingProject = projectItem.ContainingProject;
            }
            catch (COMException)
            {
                return;
            }

            if (projectItem != null)
            {
                if (_openSolution != null && containingProject != null)
                {
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                    // The IDE project file name is the key into the open solution; a null name
                    // stops the method here.
                    string projectFileName = ambienceAddInService.GetIDEProjectFileName(containingProject);
                    if (projectFileName != null)
                    {
                        // The as cast gives null both for unknown projects and for projects of
                        // another type, and either way control moves to the import branch.
                        AbstractProjectAddIn project = _openSolution.GetProjectByProjectFileName(projectFileName) as AbstractProjectAddIn;
                        if (project != null)
                        {
                            project.AddProjectItem(projectItem);

                            // The loop reads indexes 1 through FileCount inclusive, so an item
                            // with two files reads FileNames[1] and FileNames[2].
                            short numSubItems = projectItem.FileCount;
                            for (short i = 1; i <= numSubItems; ++i)
                            {
                                string path = projectItem.FileNames[i];

                                // Files are looked up by project name and path; a path the model
                                // does not know returns null and is not registered.
                                IProjectFile file = this.GetProjectFileByFileName(project.Name, path);
                                if (file != null)
                                    ProjectEntryRegistrar.RegisterProjectFile(file);
                            }

                            return;
                        }
                        else if (containingProject != null)
                        {
                            // The containing project's kind, and then the item's kind, must both
                            // equal fixed GUID strings, compared ignoring case, before importing
                            // projects are searched.
                            if (string.Compare(containingProject.Kind, "{d954291e-2a0b-460d-934e-dc6b0785db48}", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                if (string.Compare(projectItem.Kind, "{6bb5f8ee-4483-11d3-8bcf-00c04f8ec28c}", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // The project's file name is used as the unique name when
                                    // asking the solution for its hierarchy; null means no
                                    // importing projects are visited.
                                    IVsHierarchy projectHierarchy = GetIVsHierarchy(containingProject.FileName);
                                    if (projectHierarchy != null)
                                    {
                                        // Each importing project is matched to a model project by
                                        // its UniqueName; those not in the model, or not
                                        // AbstractProjectAddIn, are skipped.
                                        IEnumerable<EnvDTE.Project> references = TalreLio.Core.Services.ProjectService.EnumImportingProjects(projectHierarchy);
                                        foreach (EnvDTE.Project p in references)
                                        {
                                            AbstractProjectAddIn importingProject = this.GetProjectByName(p.UniqueName) as AbstractProjectAddIn;
                                            if (importingProject != null)
                                            {
                                                importingProject.AddProjectItem(projectItem);

                                                // The same 1-based file loop as above, run once for
                                                // each importing project that received the item.
                                                short numSubItems = projectItem.FileCount;
                                                for (short i = 1; i <= numSubItems; ++i)
                                                {
                                                    string path = projectItem.FileNames[i];

                                                    IProjectFile file = this.GetProjectFileByFileName(importingProject.Name, path);
                                                    if (file != null)
                                                        ProjectEntryRegistrar.RegisterProjectFile(file);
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

        /// <summary>
        /// Removes a file from its own project's file list. Nothing happens if the file is null, no
        /// solution is open, or the file's project is not an AbstractProjectAddIn.
        /// </summary>
        public override void RemoveProjectFileFromProject(IProjectFile projectFile)
        {
            if (projectFile != null)
            {
                if (_openSolution != null)
                {
                    AbstractProjectAddIn project = projectFile.Project as AbstractProjectAddIn;
                    if (project != null)
                    {
                        // The registrar call comes before the removal, so it runs while the file
                        // is still listed under its FullName.
                        ProjectEntryRegistrar.RegisterAddedProjectFile(projectFile);

                        ProjectFileListDictionary fileList = project.ProjectFiles;
                        if (fileList != null)
                            fileList.Remove(projectFile.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Moves every project file under oldDirName to the same relative path under newDirName.
        /// Matching ignores case because both the prefix and each file name are lowercased before
        /// StartsWith.
        /// </summary>
        public override void RenameDirectoryInProject(string projectFullName, string oldDirName, string newDirName)
        {
            if (CurrentOpenSolution != null)
            {
                if (projectFullName != null)
                {
                    // The direct cast throws for a project of another type; a null result still
                    // reaches the check below.
                    AbstractProjectAddIn project = (AbstractProjectAddIn)CurrentOpenSolution.GetProjectByProjectFileName(projectFullName);
                    if (project != null)
                    {
                        // Only the prefix is lowercased; the new path is built from newDirName and
                        // the file name's original casing.
                        oldDirName = oldDirName.ToLowerInvariant();

                        // try to correct the directory name
                        string correctedNewDir = newDirName;
                        // A missing trailing separator is appended to the new name, so "C:\src\b"
                        // becomes "C:\src\b\".
                        if (!correctedNewDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            newDirName = newDirName + Path.DirectorySeparatorChar;

                        ProjectFileListDictionary fileList = project.ProjectFiles;
                        // The files and their count are read once, before any entry is replaced.
                        IProjectFile[] files = fileList.GetArray();
                        // ReplaceProjectFileEntry removes and adds entries in this same list, so
                        // walking the array copy keeps index i on the files that were present when
                        // the rename began.
                        for (int idx = fileList.Count, i = 0; i < idx; ++i)
                        {
                            IProjectFile projectFile = files[i];

                            string fileName = projectFile.FullName;
                            if (fileName.ToLowerInvariant().StartsWith(oldDirName))
                            {
                                // Example: oldDirName "c:\src\a\" (9 chars), file "C:\Src\A\x.cs";
                                // Substring(9) is "x.cs", so with newDirName "C:\src\b\" the new
                                // path is "C:\src\b\x.cs".
                                string newFile = newDirName + fileName.Substring(oldDirName.Length);
                                // A failure on one file is reported to the handled-exception
                                // service and the loop goes on with the remaining files.
                                try
                                {
                                    ReplaceProjectFileEntry(project, fileName, newFile);
                                }
                                catch (Exception ex)
                                {
                                    IHandledExceptionService aux = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                    aux.HandledExceptionHandler(ex);
                                    // @note not a fatal exception
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same project lookup as AddProjectFileToProject and then swaps the old entry
        /// for one at the item's current path. The direct cast throws if the object is not a
        /// ProjectItem.
        /// </summary>
        public override void RenameProjectFileInProject(object projectItemObject, string oldFullName)
        {
            ProjectItem projectItem = (ProjectItem)projectItemObject;

            EnvDTE.Project containingProject = null;
            try
            {
                // A COMException while reading ContainingProject ends the method, so nothing is
                // renamed.
                containingProject = projectItem.ContainingProject;
            }
            catch (COMException)
            {
                return;
            }

            if (projectItem != null)
            {
                if (_openSolution != null && containingProject != null)
                {
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

                    string projectFileName = ambienceAddInService.GetIDEProjectFileName(containingProject);
                    if (projectFileName != null)
                    {
                        AbstractProjectAddIn project = _openSolution.GetProjectByProjectFileName(projectFileName) as AbstractProjectAddIn;
                        if (project != null)
                        {
                            // The new full name is read from the DTE item itself; oldFullName must
                            // match the path the model stored for the file.
                            string newFullName = FileUtilityService.GetProjectItemFilePath(projectItem);
                            ReplaceProjectFileEntry(project, oldFullName, newFullName);

                            // update file reference for the violations view
                            ViolationViewGridService viewService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
                            if (viewService != null)
                                viewService.OnFileRenamed(oldFullName, newFullName, ChoiceKind.Third);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a model reference through the base class and, when it is not null, passes it to
        /// the threading service's reference-load thread.
        /// </summary>
        public override void ReferenceEvents_AssemblyReferenceAdded(object referenceObject, IProject project)
        {
            AssemblyReference reference = (AssemblyReference)referenceObject;
            VerifyThreadIsNotBackgroundWorker();

            IProjectReference projectReference = base.LoadAssemblyReference(reference, project);
            if (projectReference != null)
            {
                IThreadService threadingService = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
                threadingService.RunReferenceLoadThread(projectReference);
            }
        }

        /// <summary>
        /// Removes a reference from the model project. A reference to another project is removed
        /// from ReferencedProjects by path. An assembly reference is found by path in
        /// ReferencedAssemblies, taken out, and unloaded only if no other project still uses it.
        /// </summary>
        public override void ReferenceEvents_AssemblyReferenceRemoved(object referenceObject, IProject project)
        {
            AssemblyReference reference = (AssemblyReference)referenceObject;
            VerifyThreadIsNotBackgroundWorker();

            IProjectReference projectReference = null;
            string file = reference.FullPath;
            EnvDTE.Project realReferenceAsProject = null;
            try
            {
                // A non-null ReferencedProject marks a project-to-project reference; such
                // references are removed by path and leave projectReference null, so nothing is
                // unloaded below.
                realReferenceAsProject = reference.ReferencedProject;
                if (realReferenceAsProject != null)
                {
                    if (project != null)
                    {
                        ProjectReferenceDictionary referenceFileList = project.ReferencedProjects;
                        if (referenceFileList != null)
                            referenceFileList.Remove(file);
                    }
                }
                else
                {
                    if (project != null)
                    {
                        ProjectReferencesArray referenceList = project.ReferencedAssemblies;
                        if (referenceList != null)
                        {
                            // IndexOf returns a negative index when the path is not listed, and
                            // then nothing is removed or unloaded.
                            int pref = referenceList.IndexOf(file);
                            if (pref >= 0)
                            {
                                projectReference = referenceList[pref];
                                referenceList.Remove(pref);
                            }
                        }
                    }
                }
            }
            finally
            {
                // The finally releases the referenced-project COM object even when a lookup or
                // removal above throws.
                MemoryUtil.ReleaseComObject<EnvDTE.Project>(ref realReferenceAsProject);
            }

            if (projectReference != null)
            {
                // A reference still used by another project stays loaded; only the entry in this
                // project's list is gone.
                if (!projectReference.UsedInOtherProjects())
                {
                    IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
                    IReferenceService referenceService = (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));
                    // Unloading reports progress through the status bar's progress monitor.
                    referenceService.UnloadReference(projectReference, statusBarService.ProgressMonitor);
                }
            }
        }

        /// <summary>
        /// Loads the added reference through the base class and registers the result with its
        /// project; a null result registers nothing.
        /// </summary>
        public override void ReferenceEvents_ReferenceAdded(object referenceObject, IProject project)
        {
            VSLangProj.Reference reference = (VSLangProj.Reference)referenceObject;
            IProjectReference preference = base.LoadReference(reference, project);
            if (preference != null)
                ProjectEntryRegistrar.RegisterReference(project, preference);
        }

        /// <summary>
        /// Uses the same removal logic as the assembly-reference handler, but reads Path and
        /// SourceProject. An unused reference is passed to the registrar instead of being unloaded
        /// here.
        /// </summary>
        public override void ReferenceEvents_ReferenceRemoved(object referenceObject, IProject project)
        {
            VSLangProj.Reference reference = (VSLangProj.Reference)referenceObject;
            VerifyThreadIsNotBackgroundWorker();

            IProjectReference projectReference = null;
            string file = reference.Path;
            EnvDTE.Project realReferenceAsProject = null;
            try
            {
                realReferenceAsProject = reference.SourceProject;
                if (realReferenceAsProject != null)
                {
                    if (project != null)
                    {
                        ProjectReferenceDictionary referenceFileList = project.ReferencedProjects;
                        if (referenceFileList != null)
                            referenceFileList.Remove(file);
                    }
                }
                else
                {
                    if (project != null)
                    {
                        ProjectReferencesArray referenceList = project.ReferencedAssemblies;
                        if (referenceList != null)
                        {
                            int pref = referenceList.IndexOf(file);
                            if (pref >= 0)
                            {
                                projectReference = referenceList[pref];
                                referenceList.Remove(pref);
                            }
                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EnvDTE.Project>(ref realReferenceAsProject);
            }

            if (projectReference != null)
            {
                if (!projectReference.UsedInOtherProjects())
                    ProjectEntryRegistrar.RegisterUnusedReference(project, projectReference);
            }
        }

        /// <summary>
        /// Moves a file's model entry from oldFile to newFile. It removes the old parse data,
        /// builds a new IProjectFile in the old file's project, replaces the entry in the project's
        /// file list and parses the new file. A null name, or an old name the project service does
        /// not know, leaves everything unchanged.
        /// </summary>
        public void ReplaceProjectFileEntry(IProject project, string oldFile, string newFile)
        {
            if (oldFile != null)
            {
                if (newFile != null)
                {
                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                    // The lookup goes through the IProjectService registered in ServiceManager
                    // rather than through this instance.
                    IProjectFile projectFile = projectService.GetProjectFileByFileName(project.Name, oldFile);
                    if (projectFile != null)
                    {
                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                        // remove file from parse information
                        parserService.RemoveProjectFileFromParseInformation(projectFile);

                        // create new project file
                        IProjectFile newProjectFile = CreateProjectFile(projectFile.Project, newFile.IndexOf("\\") > 0 ? newFile.Substring(newFile.LastIndexOf("\\") + 1) : newFile, newFile);

                        // remove file from collection in order to update project file collection
                        if (project != null)
                        {
                            ProjectFileListDictionary files = project.ProjectFiles;
                            if (files != null)
                            {
                                files.Remove(oldFile);
                                // The Contains check keeps an entry already listed under the new
                                // name instead of adding a second one.
                                if (!files.Contains(newProjectFile.FullName))
                                    files.Add(newProjectFile.FullName, newProjectFile, false);
                            }
                        }

                        // Parsing runs only after the new entry is in the project's list.
                        IParseInformation parseInformation = parserService.ParseFile(newProjectFile);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the IDE solution, obtained through the package service, for the hierarchy whose
        /// unique name is filePath. Returns null when the solution service is unavailable;
        /// otherwise it returns whatever the out parameter holds.
        /// </summary>
        static Microsoft.VisualStudio.Shell.Interop.IVsHierarchy GetIVsHierarchy(string filePath)
        {
            Microsoft.VisualStudio.Shell.Interop.IVsHierarchy ivsHierarchy = null;
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            Microsoft.VisualStudio.Shell.Interop.IVsSolution ivsSolution = (Microsoft.VisualStudio.Shell.Interop.IVsSolution)packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution));
            if (ivsSolution != null)
            {
                int result = ivsSolution.GetProjectOfUniqueName(filePath, out ivsHierarchy);
            }

            return ivsHierarchy;
        }

        /// <summary>
        /// The reference events change the solution model, which a thread-pool (background
        /// worker) thread must not do.
        /// </summary>
        static void VerifyThreadIsNotBackgroundWorker()
        {
            // Only thread-pool threads fail this test; the UI thread and threads created directly
            // pass.
            if (System.Threading.Thread.CurrentThread.IsThreadPoolThread)
            {
                throw new InvalidOperationException("Reference events must not be handled on a background worker thread.");
            }
        }
    }

    /// <summary>
    /// One pending unit of work. The JobState decides both the action and the type _item must have:
    /// Queued parses a project file, Running drops that file's parse data, Suspended loads a
    /// project reference and Finished unloads it. Any other state does nothing, and a target of the
    /// wrong type makes the cast throw.
    /// </summary>
    internal sealed class PendingChange
    {
        private object _item;
        private JobState _task;

        #region Constructors

        public PendingChange(object item, JobState task)
        {
            _item = item;
            _task = task;
        }

        #endregion

        #region Accessors

        internal object GetTarget() { return _item; }
        public JobState GetKind() { return _task; }

        /// <summary>
        /// Only Queued and Suspended jobs have text; the others return null. For files, the path is
        /// shortened to about 50 characters by NativeMethods.CompactPath.
        /// </summary>
        public string GetDisplayText()
        {
            switch (_task)
            {
                case JobState.Queued:
                    return "Processing \"" + NativeMethods.CompactPath(((IProjectFile)_item).FullName + "\"", 50);
                case JobState.Suspended:
                    return "Processing \"" + ((IProjectReference)_item).Name + "\"";
            }

            return null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// For a queued file that the registrar reports as editable, adds a new Queued change under
        /// the file's Key; jobs in any other state add nothing.
        /// </summary>
        public bool Accept(KeyedItemList operations)
        {
            if (_task == JobState.Queued)
            {
                IProjectFile item = (IProjectFile)_item;
                if (ProjectEntryRegistrar.IsFileEditable(item))
                    operations.Add(item.Key, new PendingChange(item, JobState.Queued));
            }

            // @note: Default action is to return false.
            return false;
        }

        /// <summary>
        /// Gathers the violation grid's file and project collections, which stay null without a
        /// grid service or of another type, and the current profile's languages, which stay 0
        /// without a profile service. It then runs the full overload.
        /// </summary>
        public void ApplyChange(bool fullParseWasPerformed)
        {
            TalreLio.CodeItRight.Sdk.Core.Collections.FileCollection fileCollection = null;
            TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection projectCollection = null;

            ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
            if (gridService != null)
            {
                fileCollection = gridService.Files as TalreLio.CodeItRight.Sdk.Core.Collections.FileCollection;
                projectCollection = gridService.Projects as TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection;
            }

            Languages validLanguages = 0;
            TalreLio.CodeItRight.RulesEngine.Services.IProfileService profileService = (TalreLio.CodeItRight.RulesEngine.Services.IProfileService)ServiceManager.Services.GetService(typeof(TalreLio.CodeItRight.RulesEngine.Services.IProfileService));
            if (profileService != null)
                validLanguages = profileService.GetProfileLanguages(profileService.CurrentProfile);

            ApplyChange(validLanguages, fullParseWasPerformed, fileCollection, projectCollection);
        }

        public void ApplyChange(Languages validLanguages, bool fullParseWasPerformed, TalreLio.CodeItRight.Sdk.Core.Collections.FileCollection fileCollection, TalreLio.CodeItRight.Sdk.Core.Collections.ProjectCollection projectCollection)
        {
            // Targets excluded by the filter are skipped before any service is resolved.
            if (ExclusionFilter.IsExcludedFile(GetTarget(), fileCollection, projectCollection))
                return;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            IReferenceService referenceHandlerService = (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));
            IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));

            // Without a status bar service the monitor stays null and is passed on as null.
            IDoubleProgressMonitor monitor = null;
            if (statusBarService != null)
            {
                monitor = statusBarService.ProgressMonitor;
            }
            try
            {
                switch (_task)
                {
                    case JobState.Queued:
                        IParseInformation parseInformation = parserService.ParseFile((IProjectFile)_item, validLanguages);
                        break;
                    case JobState.Running:
                        parserService.RemoveProjectFileFromParseInformation((IProjectFile)_item);
                        break;
                    case JobState.Suspended:
                        // When the reference service is busy, the load is skipped; this method
                        // does not requeue it.
                        if (!referenceHandlerService.IsBusy)
                        {
                            referenceHandlerService.LoadReference((IProjectReference)_item, monitor, new StatusTickEventArgs(StatusTickEventArgs.ThreadState.OutOfRange), fullParseWasPerformed);
                        }
                        break;
                    case JobState.Finished:
                        referenceHandlerService.UnloadReference((IProjectReference)_item, monitor);
                        break;
                }
            }
            catch (System.InsufficientMemoryException)
            {
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                IHandledExceptionService aux = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                aux.HandledExceptionHandler(ex);
                // @note not a fatal exception
            }
        }

        #endregion
    }
}
