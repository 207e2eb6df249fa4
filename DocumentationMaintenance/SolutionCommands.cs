/*
 * Two commands start spell checking over a solution: CheckDocumentFilesCommand works from the
 * items shown in a hierarchy window, CheckSolutionFilesCommand from the project model held by
 * IProjectService. Both HandleCommand methods follow one order: verify LookupTables, show the
 * AboutDialog and stop when its files are missing, run ToolWindowCommand, then gather file names
 * and run a SpellingWorker for each name the SpellCheckerService does not skip. Folder items are
 * expanded by recursing over the disk with the GetProjects overloads. Errors are logged through
 * IHandledExceptionService instead of being rethrown.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Wrappers;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Checks the spelling of the files that are listed in the solution explorer.
    /// </summary>
    internal class CheckDocumentFilesCommand : AddinAbstractCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckDocumentFilesCommand"/> class.
        /// </summary>
        public CheckDocumentFilesCommand()
        {
            // Stores the command identifier in the base class's commandId field.
            this.commandId = 8214u;
        }

        /// <summary>
        /// Queries, if the command implementation is to be enabled or disabled.
        /// </summary>
        /// <returns>
        /// A flag, that describes the output of the command handler
        /// part of a Command.
        /// </returns>
        public override OLECMDF CommandFlags()
        {
            {
                // The null check comes first because every later test casts ApplicationObject to
                // _DTE.
                if (this.ApplicationObject == null)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }

                // The command is enabled only while the Solution Explorer window type is active;
                // from any other window it stays supported but disabled.
                if (DTEWrapper.GetActiveWindow((_DTE)this.ApplicationObject)
                    .Type != vsWindowType.vsWindowTypeSolutionExplorer)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }

                try
                {
                    // An active document must exist, and a failure while reading it counts the
                    // same as none.
                    if (DTEWrapper.GetActiveDocument((_DTE)this.ApplicationObject) == null)
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }
                catch (System.Exception)
                {
                    return OLECMDF.OLECMDF_SUPPORTED;
                }

                // The last condition is an open solution; a missing service or solution leaves the
                // command disabled.
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                if(projectService != null)
                {
                    if (projectService.CurrentOpenSolution != null)
                    {
                        return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                    }
                }

                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        /// <summary>
        /// Executes a command implementation.
        /// </summary>
        /// <param name="nCmdexecopt">Describes how the object should execute the command.</param>
        /// <param name="pvaOut">Pointer to VARIANTARG structure receiving output arguments.</param>
        public override void HandleCommand(IntPtr nCmdexecopt, IntPtr pvaOut)
        {
            try
            {
                // IsReady signals missing lookup files with FileNotFoundException; other
                // exceptions are only logged and checking still goes ahead.
                LookupTables.IsReady();
            }
            catch (FileNotFoundException)
            {
                AboutDialog form = new AboutDialog();

                try
                {
                    // The dialog is modal and owned by the wrapper window; its result is not used,
                    // and the command returns afterwards without checking any file.
                    DialogResult result = form.ShowDialog(this.GetWinWrapper());
                }
                finally
                {
                    if (form != null)
                    {
                        form.Dispose();
                    }
                }
            
                return;
            }
            catch (Exception exception)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
            }

            // check the spelling of the open solution files

            try
            {
                // Runs before any file is gathered, passing zero pointers because no command
                // options or output are needed.
                new ToolWindowCommand().HandleCommand(IntPtr.Zero, IntPtr.Zero);

                SpellCheckerService spellCheckerService =
                    (SpellCheckerService)ServiceManager.Services.GetService(
                    typeof(SpellCheckerService));

                // A null result, returned when a top-level item has no ProjectItem or no Kind,
                // makes the loop below process nothing.
                ICollection<string> filesToProcess =
                    this.GetAllOpenSolutionFileNames(this.ApplicationObject);

                if (filesToProcess != null && spellCheckerService != null)
                {
                    // Files are handed to SpellingWorker one by one in collection order; an
                    // exception from one worker is caught by the outer try and ends the loop for
                    // the remaining files.
                    foreach (string fileToProcess in filesToProcess)
                    {
                        // Filtering happens here, so the gathered list may contain files of any
                        // type, including all files found under folder items.
                        if (!spellCheckerService.ShouldSkipFile(fileToProcess))
                        {
                            new SpellingWorker(fileToProcess).RunSafely();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Gets a list of all open files in the solution.
        /// </summary>
        /// <param name="dte">The DTE object.</param>
        /// <returns>A list of open file names.</returns>
        private ICollection<string> GetAllOpenSolutionFileNames(_DTE dte)
        {
            // Collects paths only from the top-level items of the hierarchy; children of those
            // items are not walked here, while folder items are expanded from the disk instead.
            ICollection<string> files = new List<string>();

            try
            {
                // The hierarchy is taken from the window whose GUID is given, and its Object is
                // cast to UIHierarchy.
                UIHierarchy h = (UIHierarchy)DTEWrapper.GetWindows(dte)
                    .Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}").Object;

                if (h != null)
                {
                    foreach (UIHierarchyItem uiItem in h.UIHierarchyItems)
                    {
                        if (uiItem != null)
                        {
                            ProjectItem projectItem = uiItem.Object as ProjectItem;

                            if (projectItem == null || projectItem.Kind == null)
                            {
                                // if unsupported file type is used, we get null and can't continue without
                                // unpleasent error, cause we won't know what language is going to be
                                // used, for this reason we break the document loop to not raise the 
                                // unexpected exceptions
                                
                                return null;
                            }

                            // Kind is read again inside its own try, so a throwing getter leaves
                            // the empty string and the item matches neither branch below.
                            string projectItemKind = string.Empty;

                            try
                            {
                                projectItemKind = projectItem.Kind;
                            }
                            catch (Exception)
                            { }

                            if (projectItemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
                            {
                                // folder

                                string currentFolder = FileUtilityService.GetProjectItemFilePath(
                                        projectItem);

                                if (currentFolder != null)
                                {
                                    if (Directory.Exists(currentFolder))
                                    {
                                        // Adds every file under the folder and its subfolders,
                                        // with no type filter.
                                        this.GetProjects(currentFolder, files);
                                    }
                                }
                            }
                            else if (projectItemKind == "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}")
                            {
                                // code file
                                string currentFile = FileUtilityService.GetProjectItemFilePath(
                                        projectItem);

                                if (currentFile != null)
                                {
                                    // Only paths that exist on disk are added; items of any other
                                    // kind are ignored.
                                    if (File.Exists(currentFile))
                                    {
                                        files.Add(currentFile);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
            }

            // After a logged exception the items collected up to that point are still returned.
            return files;
        }

        /// <summary>
        /// Like GetAllOpenSolutionFileNames, but resolves each path to IProjectFile objects through
        /// IProjectService and sets multipleProjects when any folder item is met. Returns null when
        /// nothing is found or when a top-level item has no ProjectItem, in which case
        /// multipleProjects may already be true.
        /// </summary>
        protected TalreLio.CodeObjectModel.Reflection.IProjectFile[] GetOpenProjectFiles(DTE2 dte, ref bool multipleProjects)
        {
            // Reset first so a value passed in by the caller never survives.
            multipleProjects = false;
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            ArrayList fileNames = new ArrayList();

            try
            {
                    UIHierarchy uiHierarchy = (UIHierarchy)TalreLio.Core.Wrappers.DTEWrapper.GetWindows((_DTE)dte).Item("{3AE79031-E1BC-11D0-8F78-00A0C9110057}").Object;
                    if (uiHierarchy != null)
                    {
                        foreach (UIHierarchyItem child in uiHierarchy.UIHierarchyItems) 
                        {
                            if (child != null)
                            {
                                ProjectItem pi = child.Object as ProjectItem;
                                if (pi == null || pi.Kind == null)
                                {
                                    // if unsupported file type is used, we get null and can't continue without 
                                    // unpleasent error, cause we won't know what language is going to be
                                    // used, for this reason we break the document loop to not raise the 
                                    // unexpected exceptions
                                    return null;
                                }


                                string kind = string.Empty;

                                try
                                {
                                    kind = pi.Kind;
                                }
                                catch (Exception)
                                {
                                }

                                if(kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
                                {
                                    multipleProjects = true;

                                    string path = FileUtilityService.GetProjectItemFilePath(pi);

                                    if (path != null)
                                    {
                                        if (System.IO.Directory.Exists(path))
                                        {
                                            // The ArrayList argument selects the GetProjects
                                            // overload that stores IProjectFile objects rather
                                            // than path strings.
                                            this.GetProjects(path, fileNames);
                                        }
                                    }
                                }
                                else if (kind == "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}")
                                {
                                    string path = FileUtilityService.GetProjectItemFilePath(pi);

                                    if (path != null)
                                    {
                                        if (File.Exists(path))
                                        {
                                            // One path can map to several project files, and each
                                            // non-null one is added.
                                            ProjectFileCollection fileCollection = projectService.GetProjectFilesByFileName(path);

                                            if (fileCollection != null)
                                            {
                                                for (int i = 0; i < fileCollection.Count; i++)
                                                {
                                                    if (fileCollection[i] != null)
                                                    {
                                                        fileNames.Add(fileCollection[i]);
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
            catch (System.Exception exception)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
            }

            // The array is built from whatever was collected, including after a logged exception;
            // an empty collection gives null rather than an empty array.
            if (fileNames != null)
            {
                if (fileNames.Count > 0)
                {
                    IProjectFile[] files = new IProjectFile[fileNames.Count];
                    fileNames.CopyTo(files);

                    return files;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the paths of all files in directory, then recurses into each subdirectory, giving a
        /// depth-first order where a folder's own files come before those of its subfolders.
        /// </summary>
        private void GetProjects(string directory, ICollection<string> fileNames)
        {
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            string[] files = FileUtilityService.DirectoryGetFiles(directory);

            if (files != null)
            {
                foreach (string file in files)
                {
                    fileNames.Add(file);
                }
            }

            string[] directories = FileUtilityService.DirectoryGetDirectories(directory);

            if (directories != null)
            {
                foreach (string dir in directories)
                {
                    this.GetProjects(dir, fileNames);
                }
            }
        }

        /// <summary>
        /// Same depth-first walk as the string overload, but each file path is resolved through
        /// IProjectService and only the non-null IProjectFile entries are stored.
        /// </summary>
        private void GetProjects(string directory, ArrayList fileNames)
        {
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            string[] files = FileUtilityService.DirectoryGetFiles(directory);

            if (files != null)
            {
                foreach (string file in files)
                {
                    ProjectFileCollection fileCollection = projectService.GetProjectFilesByFileName(file);

                    if (fileCollection != null)
                    {
                        for (int i = 0; i < fileCollection.Count; i++)
                        {
                            if (fileCollection[i] != null)
                            {
                                fileNames.Add(fileCollection[i]);
                            }
                        }
                    }
                }
            }

            string[] directories = FileUtilityService.DirectoryGetDirectories(directory);

            if (directories != null)
            {
                foreach (string dir in directories)
                {
                    this.GetProjects(dir, fileNames);
                }
            }
        }
    }

    /// <summary>
    /// Checks the spelling of all project files in the currently loaded solution.
    /// </summary>
    internal class CheckSolutionFilesCommand : AddinAbstractCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckSolutionFilesCommand"/> class.
        /// </summary>
        public CheckSolutionFilesCommand()
        {
            // Stores the command identifier in the base class's commandId field.
            this.commandId = 8215u;
        }

        /// <summary>
        /// Queries, if the command implementation is to be enabled or disabled.
        /// </summary>
        /// <returns>
        /// A flag, that describes the output of the command handler
        /// part of a Command.
        /// </returns>
        public override OLECMDF CommandFlags()
        {
            {
                // Unlike CheckDocumentFilesCommand, this command needs only an open solution,
                // whatever window is active.
                IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

                if (projectService != null)
                {
                    if (projectService.CurrentOpenSolution != null)
                    {
                        return OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                    }
                }

                return OLECMDF.OLECMDF_SUPPORTED;
            }
        }

        /// <summary>
        /// Executes a command implementation.
        /// </summary>
        /// <param name="nCmdexecopt">Describes how the object should execute the command.</param>
        /// <param name="pvaOut">Pointer to VARIANTARG structure receiving output arguments.</param>
        public override void HandleCommand(IntPtr nCmdexecopt, IntPtr pvaOut)
        {
            try
            {
                // IsReady signals missing lookup files with FileNotFoundException; other
                // exceptions are only logged and checking still goes ahead.
                LookupTables.IsReady();
            }
            catch (FileNotFoundException)
            {
                AboutDialog form = new AboutDialog();

                try
                {
                    // The dialog is modal and owned by the wrapper window; its result is not used,
                    // and the method returns without checking any file.
                    DialogResult result = form.ShowDialog(this.GetWinWrapper());
                }
                finally
                {
                    if (form != null)
                    {
                        form.Dispose();
                    }
                }

                return;
            }
            catch (Exception exception)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
            }

            // check the spelling of all files in the currently loaded solution

            try
            {
                // Runs before any file is gathered, passing zero pointers because no command
                // options or output are needed.
                new ToolWindowCommand().HandleCommand(IntPtr.Zero, IntPtr.Zero);

                SpellCheckerService spellCheckerService =
                    (SpellCheckerService)ServiceManager.Services.GetService(
                    typeof(SpellCheckerService));

                // Names come from the project model, so files on disk that no project lists are
                // not checked.
                ICollection<string> filesToProcess = this.GetAllSolutionFileNames();

                if (filesToProcess != null && spellCheckerService != null)
                {
                    foreach (string fileToProcess in filesToProcess)
                    {
                        // Skipped files are filtered here; an exception from one worker is caught
                        // below and ends the loop for the remaining files.
                        if (!spellCheckerService.ShouldSkipFile(fileToProcess))
                        {
                            new SpellingWorker(fileToProcess).RunSafely();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Gets the names of all project files in the current solution.
        /// </summary>
        /// <returns>A list of file names.</returns>
        private ICollection<string> GetAllSolutionFileNames()
        {
            // Walks solution.Projects and each project's ProjectFiles by index and collects every
            // FullName, without checking that the file exists; a missing service or solution gives
            // an empty list, not null.
            ICollection<string> files = new List<string>();

            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            if (projectService != null)
            {
                ISolution solution = projectService.CurrentOpenSolution;

                if (solution != null)
                {
                    ProjectListDictionary projects = solution.Projects;

                    if (projects != null)
                    {
                        for (int i = 0; i < projects.Count; i++)
                        {
                            IProject project = projects[i];

                            if (project != null)
                            {
                                ProjectFileListDictionary projectFiles = project.ProjectFiles;

                                if (projectFiles != null)
                                {
                                    for (int j = 0; j < projectFiles.Count; j++)
                                    {
                                        IProjectFile projectFile = projectFiles[j];

                                        files.Add(projectFile.FullName);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return files;
        }
    }
}
