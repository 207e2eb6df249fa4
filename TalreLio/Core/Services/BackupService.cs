/*
 * Keeps a file-level undo and redo history for the open solution and stores it in a binary history
 * file inside a hidden backup directory under FileUtilityService.RootPath. Each Backup overload
 * copies the current content of the affected files into timestamped files, collects one
 * HistoryRecord per file into a HistoryEntry, and passes it to PerformBackup, which records it and
 * moves the cursor forward; the whole HistoryList is then written with SaveBackupFile. Undo and
 * Redo swap versions in place: PrepareRestoreFiles snapshots what is on disk now for the files of
 * the entry at the cursor, RestoreFiles writes the stored copies back, and the entry is replaced
 * by the fresh snapshot so the opposite operation can bring it back. The solution opened and
 * closed events load and reset backupFileName and backupFileData, and the inBackup flag stops one
 * save from starting inside another. InitializeService must run first, because it resolves the
 * services and subscribes to those events.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

using TalreLio.Core;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;
using TalreLio.Core.Win32;

using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;
using EnvDTE80;

using ErrorReporting;

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Backup service class
    /// </summary>
    public sealed class BackupService : AbstractService, IBackupService
    {
        #region Throws

        /// <summary>
        ///  No longer needed.
        /// </summary>
        public void BeginBackup()
        {
            throw new Exception();
        }

        /// <summary>
        ///  No longer needed.
        /// </summary>
        public void AddFile(IProjectFile projectFile)
        {
            throw new Exception();
        }

        /// <summary>
        ///  No longer needed.
        /// </summary>
        public void Commit()
        {
            throw new Exception();
        }

        /// <summary>
        ///  No longer needed.
        /// </summary>
        public void Rollback()
        {
            throw new Exception();
        }

        #endregion Throws

        #region fields

        /// <summary>
        /// Template of the temporary backup file name.
        /// </summary>
        private const string FileNameTemplate = "{0}.{1}";

        /// <summary>
        /// Backup file name
        /// </summary>
        private string backupFileName;

        /// <summary>
        /// Backup file data
        /// </summary>
        private HistoryList backupFileData;

        /// <summary>
        /// Holds the <see cref="OutputViewService"/> instance
        /// </summary>
        private OutputViewService outputViewService;

        /// <summary>
        /// Represents the project service
        /// </summary>
        private ProjectService projectService;

        /// <summary>
        /// <value>true</value> if unit tests are running; otherwise, <value>false</value>
        /// </summary>
        private bool runUnitTesting;

        /// <summary>
        /// Indicates whether the backup file is being saved.
        /// </summary>
        private bool inBackup;

        #endregion fields

        #region properties

        /// <summary>
        /// Gets the backup file name
        /// </summary>
        private string BackupFileName
        {
            // Works out the history file path lazily, and again whenever the remembered file is no
            // longer on disk, so a history file that was deleted while the solution is open gets a
            // fresh path.
            get
            {
                // A non-null name whose file exists is returned as is; only a missing name or a
                // missing file triggers the lookup below.
                if (backupFileName == null || !File.Exists(backupFileName))
                {
                    string rootOutputDirectory = null;
                    if (FileUtilityService.RootPath != null)
                    {
                        if (System.IO.Directory.Exists(FileUtilityService.RootPath))
                        {
                            // Passing true makes GetBackupFileRoot create the backup directory and
                            // mark it hidden if it is missing, so the path returned here has an
                            // existing parent directory.
                            rootOutputDirectory = GetBackupFileRoot(FileUtilityService.RootPath, true);
                        }
                    }

                    // When RootPath is null or does not exist, the field keeps its earlier value,
                    // which may be null or a path whose file is missing.
                    if (rootOutputDirectory != null)
                    {
                        backupFileName = Path.Combine(rootOutputDirectory, Constants.HistoryFileName);
                    }
                }

                return backupFileName;
            }
        }

        /// <summary>
        /// Gets loaded backup file
        /// </summary>
        private HistoryList BackupFileData
        {
            get
            {
                // Loads the history on first use. The check below reads the backupFileName field
                // rather than the BackupFileName property, so no directory is created here.
                if (backupFileData == null)
                {
                    if (backupFileName != null)
                    {
                        if (File.Exists(backupFileName))
                        {
                            // LoadBackupFile returns null if the file cannot even be opened; the
                            // field then stays null and the next access tries again.
                            backupFileData = LoadBackupFile(BackupFileName);
                        }
                        else
                        {
                            // A name is known but nothing has been saved to it yet, so the history
                            // starts empty.
                            backupFileData = new HistoryList(1);
                        }
                    }
                    else
                    {
                        // With no history path at all, changes are still recorded in memory; the
                        // first SaveBackupFile call resolves a path through BackupFileName.
                        backupFileData = new HistoryList(1);
                    }
                }

                return backupFileData;
            }
        }

        #endregion properties

        #region operation properties

        /// <summary>
        /// Gets the undo operation.
        /// </summary>
        public string UndoOperation
        {
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
            get
            {
                // Returns an empty string until the history has been loaded or created, for
                // example before a solution is opened or after Clear.
                if (backupFileData != null)
                {
                    // The entry just before the cursor is the most recent change still applied.
                    // When CanUndo is true, Cursor is at least 1, so this index is at least 0.
                    HistoryEntry lastElement = backupFileData[backupFileData.Cursor - 1];
                    // Turns the enum member into the display name taken from the attribute on that
                    // member, rather than the raw member name.
                    return EnumHelper.GetAttributeNameByEnumMemberName(typeof(HistoryItemOperation), lastElement.Operation.ToString());
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the redo operation.
        /// </summary>
        public string RedoOperation
        {
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
            get
            {
                if (backupFileData != null)
                {
                    // The entry at the cursor is the change that Redo would apply next. CanRedo
                    // being true means this index lies between 0 and Count - 1.
                    HistoryEntry lastElement = backupFileData[backupFileData.Cursor];
                    return EnumHelper.GetAttributeNameByEnumMemberName(typeof(HistoryItemOperation), lastElement.Operation.ToString());
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets if an undo operation can be performed.
        /// </summary>
        public bool CanUndo
        {
            get
            {
                // Undo needs a known history path, a non-empty list and at least one change before
                // the cursor. For example, Count 3 with Cursor 0 means every change has already
                // been undone.
                return (backupFileName != null && backupFileData != null &&
                    backupFileData.Count > 0 &&
                    backupFileData.Cursor > 0);
            }
        }

        /// <summary>
        /// Gets if a redo operation can be performed.
        /// </summary>
        public bool CanRedo
        {
            get
            {
                // Redo is possible when an entry sits at the cursor. With Count 3, a Cursor of 2
                // allows a redo, while a Cursor of 3 (nothing undone) does not.
                return (backupFileName != null && backupFileData != null &&
                    backupFileData.Count > 0 &&
                    backupFileData.Cursor >= 0 &&
                    backupFileData.Cursor <= backupFileData.Count - 1);
            }
        }

        #endregion operation properties

        #region initialization

        /// <summary>
        /// Initializes this instance
        /// </summary>
        public override void InitializeService()
        {
            // Must be called before any other member: it resolves the output and project services
            // that the other methods use without checking for null.
            IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

            // When this property is true, every backup, undo and redo method and both solution
            // event handlers return at once, so tests never touch the history file.
            runUnitTesting = propertyService.GetProperty<bool>("RunUnitTesting", false);
            outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
            projectService = (ProjectService)ServiceManager.Services.GetService(typeof(ProjectService));

            // From here on, opening a solution loads its history and closing it resets the state.
            projectService.SolutionOpened += OnSolutionOpened;
            projectService.SolutionClosed += OnSolutionClosed;
        }

        /// <summary>
        /// Unloads this instance
        /// </summary>
        public override void UnloadService()
        {
            // Unsubscribing happens before Clear, so a late solution event cannot refill the state
            // that is being cleared.
            if (projectService != null)
            {
                projectService.SolutionOpened -= OnSolutionOpened;
                projectService.SolutionClosed -= OnSolutionClosed;
            }

            // Drops the history and the path so nothing survives into a later InitializeService.
            Clear();

            outputViewService = null;
            projectService = null;
        }

        /// <summary>
        /// Clears all backup data
        /// </summary>
        public void Clear()
        {
            // Only in-memory state is reset; the history file on disk is left untouched, and the
            // next access through BackupFileName or BackupFileData rebuilds it.
            inBackup = false;
            backupFileData = null;
            backupFileName = null;
        }

        #endregion initialization

        #region backup and restore

        /// <summary>
        /// Undo operation.
        /// </summary>
        /// <param name="restoreFiles"><value>true</value> to restore files; otherwise, <value>false</value>.</param>
        public void UndoAndPop(bool restoreFiles)
        {
            // Steps back one change and removes it from the history for good, so it cannot be
            // redone. With restoreFiles false, only the history is shortened and no file is
            // touched.
            if (runUnitTesting)
                return;

            // Progress text is written to the output pane only when files are actually being
            // restored.
            if (restoreFiles)
                outputViewService.AddRow("\n  ------ Undo operation started: ------\n\n");

            try
            {
                // get the backup element
                backupFileData.Cursor = backupFileData.Cursor - 1;
                // The cursor is lowered before the entry is read, so the change just before the
                // cursor is the one handled. If the read throws IndexOutOfRangeException, the
                // handler below swallows it and the cursor keeps its lowered value.
                HistoryEntry element = backupFileData[backupFileData.Cursor];

                // abort the current undo context
                IUndoContextService undoService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
                // Ends any undo context still open, so the restore below is not merged into an
                // editor undo unit that was started earlier.
                undoService.AbortUndoContext();

                // With validate true, RestoreFiles deletes files that the change added to the
                // project and re-parses the rest, but does not write stored contents back. The
                // entry at the cursor is then removed and the shorter history is saved.
                if (restoreFiles)
                    RestoreFiles(element, true);

                // remove the undone version
                backupFileData.RemoveAt(backupFileData.Cursor);

                // save the backup file
                SaveBackupFile();

                // The completion message and the task list reset appear only when files were
                // restored.
                if (restoreFiles)
                {
                    outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Undo operation was done successfully.\n");
                    outputViewService.ClearTasksInTaskList();
                }
            }
            catch (IndexOutOfRangeException)
            {
                // current element index is changed to "-1"
            }
            catch (Exception ex)
            {
                // Any other failure is reported through the handled-exception service; the cursor
                // and history changes made before the failure stay as they are.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);

                if (restoreFiles)
                {
                    outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));
                    outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Undo operation failed\n");
                }
            }

            // The output panes are activated whether the operation succeeded or failed.
            outputViewService.ActivateOutputPanes(false);
        }

        /// <summary>
        /// Redo the previous operation on the file(s).
        /// </summary>
        public void Redo()
        {
            // Re-applies the change at the cursor: the current file versions are snapshotted, the
            // stored versions are written back, the snapshot takes the entry's place, and the
            // cursor moves forward by one.
            if (runUnitTesting)
                return;

            // Unlike UndoAndPop, Redo always clears the output pane and reports progress.
            outputViewService.Clear();
            outputViewService.AddRow("\n  ------ Redo operation started: ------\n\n");

            try
            {
                // get selected history element
                HistoryItemOperation historyOperation;
                // Must run before RestoreFiles, because it copies the files as they are now,
                // before they get overwritten.
                HistoryEntry element = PrepareRestoreFiles(out historyOperation);

                // current element is the currect project version; this version will be stored in history file
                HistoryEntry currentElement = backupFileData[backupFileData.Cursor];

                // restore to current element (maybe next version) version
                RestoreFiles(currentElement, false);

                // resotre to previous version
                if (element.Count > 0)
                {
                    // The snapshot of the versions that were just overwritten replaces the entry
                    // at the cursor, so a later Undo at this position can bring them back. An
                    // empty snapshot leaves the old entry in place.
                    backupFileData[backupFileData.Cursor] = element;
                    // The operation kind is copied from the original entry, because the new
                    // snapshot entry is created without it.
                    backupFileData[backupFileData.Cursor].Operation = historyOperation;   // restore operation (context)
                }

                // advance to next version
                backupFileData.Cursor = backupFileData.Cursor + 1;

                // Does the same guarded save as SaveBackupFile(), and skips the write if a save is
                // already in progress.
                if (!inBackup)
                {
                    inBackup = true;

                    // save the backup file
                    SaveBackupFile(BackupFileName, backupFileData);

                    inBackup = false;
                }

                // The task list is cleared because its entries may point at content that has just
                // been replaced.
                outputViewService.ClearTasksInTaskList();
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Redo operation was done successfully.\n");
            }
            catch (Exception ex)
            {
                // A failure after the cursor moved leaves the cursor and any replaced entry as
                // they are; only the error is reported.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);

                outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Redo operation failed\n");
            }

            outputViewService.ActivateOutputPanes(false);
        }

        /// <summary>
        /// Declines the last backup and restore previous one.
        /// </summary>
        public void Undo()
        {
            // Mirrors Redo in the other direction. For example, with Count 2 and Cursor 2 the
            // cursor drops to 1, the pre-change copies in entry 1 are restored, and entry 1 then
            // holds the post-change versions, so CanRedo is true and Redo at cursor 1 swaps them
            // back.
            if (runUnitTesting)
                return;

            // The output pane is cleared first, so it shows only this operation.
            outputViewService.Clear();
            outputViewService.AddRow("\n  ------ Undo operation started: ------\n\n");

            try
            {
                // get the backup element
                backupFileData.Cursor = backupFileData.Cursor - 1;

                // The operation kind and the current file versions are taken from the entry the
                // cursor now points at, before RestoreFiles overwrites those files.
                HistoryItemOperation historyOperation;
                HistoryEntry element = PrepareRestoreFiles(out historyOperation);

                // current element is the currect project version; this version will be stored in history file
                HistoryEntry currentElement = backupFileData[backupFileData.Cursor];

                // resotre to previous version
                RestoreFiles(currentElement, false);

                // keep the current version for a redo operation
                if (element.Count > 0)
                {
                    // The current versions are kept for a redo by swapping them into the entry at
                    // the cursor; the cursor itself stays where it is.
                    backupFileData[backupFileData.Cursor] = element;
                    backupFileData[backupFileData.Cursor].Operation = historyOperation;   // restore operation (context)
                }

                // save the backup file
                SaveBackupFile();

                // The history is saved before this message, so the file on disk matches the
                // swapped entry.
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Undo operation was done successfully.\n");
                outputViewService.ClearTasksInTaskList();
            }
            catch (Exception ex)
            {
                // The cursor was already lowered before the failure and is not raised again.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.HandledExceptionHandler(ex);

                outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Undo operation failed\n");
            }

            outputViewService.ActivateOutputPanes(false);
        }

        /// <summary>
        /// Prepares the files to restore.
        /// </summary>
        /// <param name="operation">The returning history item operation.</param>
        /// <returns>The history entry holding the current versions of the project files.</returns>
        private HistoryEntry PrepareRestoreFiles(out HistoryItemOperation operation)
        {
            // Resolves IProjectService here, a separate service from the projectService field. It
            // copies the current state of every file named in the entry at the cursor into a new
            // entry with one record per source record, in the same order.
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

            // Reads the entry at the current cursor, so callers must set the cursor to the change
            // they want before calling.
            HistoryEntry element = backupFileData[backupFileData.Cursor];

            // Hands the operation out to the caller, because the new entry built here starts
            // without one.
            operation = element.Operation;      // preserve the operation (context)
            int elementCount = element.Count;
            // The new entry is built with the source record count as its argument.
            HistoryEntry restoredElement = new HistoryEntry(elementCount);

            // the current versions of the available project files are backed up;
            // records of project files which are not found are kept as they are

            // read elements from backup list
            for (int i = 0; i < elementCount; i++)
            {
                // Paths are stored relative to RootPath, so they are made absolute before the
                // project lookup; when RootPath is empty or missing they are used as stored.
                string fileName = element[i].Name;
                string projectFileName = element[i].Label;
                string rootPath = FileUtilityService.RootPath;

                if (rootPath.Length > 0)
                {
                    if (Directory.Exists(rootPath))
                    {
                        fileName = FileUtilityService.RelativeToAbsolutePath(rootPath, fileName);

                        if (projectFileName.Length > 0)
                            projectFileName = FileUtilityService.RelativeToAbsolutePath(rootPath, projectFileName);
                    }
                }

                // The project is searched by absolute file name; a null result means the file is
                // no longer part of any loaded project.
                IProjectFile projectFile = projectService.GetProjectFileByFileName(null, fileName);

                // test whether current project files are valid
                if (projectFile != null)
                {
                    // Adds exactly one Backup record, pointing at a new timestamped copy of the
                    // file as it is now.
                    SaveProjectFileXml(restoredElement, projectFile);

                    // test whether the file was added; keep the project it belongs to
                    if (element[i].Target == FileBackupAction.Update)
                    {
                        // Index i lines up with the record just added, because each pass of the
                        // loop adds exactly one record. An added-file record keeps its Update
                        // action and its project label, so RestoreFiles will still delete or
                        // re-add the file.
                        restoredElement[i].Target = FileBackupAction.Update;
                        restoredElement[i].Label = element[i].Label;
                    }
                }
                else
                    restoredElement.Add(element[i]);
            }

            // Records for files that could not be found are carried over unchanged, paths
            // included, so their stored copy is not lost.
            return restoredElement;
        }

        /// <summary>
        /// Restores the files.
        /// </summary>
        /// <param name="element">The history entry.</param>
        /// <param name="validate">true to only parse the files again; otherwise, false.</param>
        private void RestoreFiles(HistoryEntry element, bool validate)
        {
            // Writes each record's stored copy back into its file, deletes files the change had
            // added, and re-adds files the change had removed. A failure on one record is reported
            // and the loop moves on to the next.
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IAmbienceAddInService commonService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            // Uses the automation object from the add-in service to reach the active document and
            // the solution.
            DTE2 dte = commonService.ApplicationObject;

            Document activeDocument = null;
            // Any failure while reading the active document is ignored, and the method continues
            // as if no document were active.
            try
            {
                activeDocument = DTEWrapper.GetActiveDocument(dte);
            }
            catch
            {
            }

            // An empty name never matches a record's file name, so caret handling below is skipped
            // when no document is active.
            string activeDocumentFileName = activeDocument == null ? string.Empty : activeDocument.FullName;

            // restore all elements
            for (int i = 0; i < element.Count; i++)
            {
                // Each record has its own try block, so one bad file does not stop the others from
                // being restored.
                try
                {
                    HistoryRecord xmlElement = element[i];

                    // Name is the project file, Value the stored copy, Target tells a plain backup
                    // from an added file, and Label the project file the added file belongs to.
                    string fileName = xmlElement.Name;
                    string temporaryFileName = xmlElement.Value;
                    var operation = xmlElement.Target;
                    string solutionFullName = xmlElement.Label;

                    string rootPath = FileUtilityService.RootPath;

                    // All three paths were stored relative to RootPath and are made absolute here;
                    // empty copy or label values stay empty.
                    if (rootPath.Length > 0)
                    {
                        if (Directory.Exists(rootPath))
                        {
                            fileName = FileUtilityService.RelativeToAbsolutePath(rootPath, fileName);

                            if (temporaryFileName.Length > 0)
                                temporaryFileName = FileUtilityService.RelativeToAbsolutePath(rootPath, temporaryFileName);

                            if (solutionFullName.Length > 0)
                                solutionFullName = FileUtilityService.RelativeToAbsolutePath(rootPath, solutionFullName);
                        }
                    }

                    // Whether the file is currently in a project decides the branch: present files
                    // are rewritten or deleted, and absent ones can only be re-added.
                    IProjectFile item = projectService.GetProjectFileByFileName(null, fileName);

                    // file is modified
                    if (item != null)
                    {
                        // an added file is deleted
                        if (operation == FileBackupAction.Update)
                        {
                            // An Update record for a file that is still in the project marks a
                            // file that the change added, so restoring the earlier state removes
                            // it from the solution.
                            Solution solution = null;
                            ProjectItem deletedProjectItem = null;
                            try
                            {
                                solution = DTEWrapper.GetSolution(commonService.ApplicationObject);
                                deletedProjectItem = solution.FindProjectItem(item.FullName);
                                deletedProjectItem.Delete();
                            }
                            finally
                            {
                                // The COM references are released even when the lookup or the
                                // delete throws; the helper receives them by reference.
                                MemoryUtil.ReleaseComObject(ref deletedProjectItem);
                                MemoryUtil.ReleaseComObject(ref solution);
                            }

                            // A deleted file is neither rewritten nor re-parsed.
                            continue;
                        }

                        // Fetched before the content is replaced; it is only used in the parse
                        // call below.
                        TextDocument textDocument = commonService.GetTextDocument(item);

                        // In validate mode, existing files keep their current content and are only
                        // parsed again. Parse errors are logged instead of reported.
                        if (validate)
                        {
                            try
                            {
                                parserService.ParseFile(item);
                            }
                            catch (Exception ex)
                            {
                                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                handledExceptionService.LogExceptionHandler(ex);
                            }

                            continue;
                        }

                        // Line and column are 1-based editor positions; the zeros are used only
                        // when this file is not the active document.
                        TextSelection textSelection = null;
                        int activeLine = 0;
                        int activePoint = 0;

                        // The caret position of the active document is saved, because replacing
                        // the file content moves it.
                        if (fileName == activeDocumentFileName)
                        {
                            textSelection = (TextSelection)activeDocument.Selection;

                            activeLine = textSelection.ActivePoint.Line;
                            activePoint = textSelection.ActivePoint.LineCharOffset;
                        }

                        // The old parse data is dropped before the content changes, so nothing
                        // built from the old text remains after the re-parse below.
                        parserService.RemoveProjectFileFromParseInformation(item);

                        outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  Restoring project file '{0}' ...\n", item.FullName));
                        // Writes the stored copy into the project file, replacing its current
                        // content.
                        FileUtilityService.SaveFileContentToProject(temporaryFileName, item);

                        // Selection is read again, because the earlier selection object was taken
                        // before the content was replaced.
                        if (fileName == activeDocumentFileName)
                        {
                            textSelection = (TextSelection)activeDocument.Selection;

                            // When the saved line is greater than the line the caret ended on
                            // after the rewrite, the caret is put at column 1 of that line;
                            // otherwise the saved line and column are tried.
                            if (activeLine > textSelection.ActivePoint.Line)
                            {
                                try
                                {
                                    // COM errors from the move are ignored; the caret simply stays
                                    // where the rewrite left it.
                                    textSelection.MoveTo(textSelection.ActivePoint.Line, 1, false);
                                }
                                catch (COMException)
                                {
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Tries the exact saved position; an ArgumentException (for
                                    // example, a saved column past the end of a now shorter line)
                                    // falls back to column 1 of the same line.
                                    textSelection.MoveTo(activeLine, activePoint, false);
                                }
                                catch (ArgumentException)
                                {
                                    try
                                    {
                                        // If even the start of the saved line is refused, the
                                        // caret stays where it was.
                                        textSelection.MoveTo(activeLine, 1, false);
                                    }
                                    catch (ArgumentException)
                                    {
                                    }
                                    catch (COMException)
                                    {
                                    }
                                }
                                catch (COMException)
                                {
                                }
                            }

                            // Reads the caret after the move so that the view is centered on the
                            // final position.
                            TextPoint textPoint = textSelection.ActivePoint;

                            try
                            {
                                // Scrolling to center the caret is a convenience; a COM failure
                                // here leaves the view unchanged.
                                textPoint.TryToShow(vsPaneShowHow.vsPaneShowCentered, null);
                            }
                            catch (COMException)
                            {
                            }
                        }

                        // The restored file is parsed again so parse data matches the new content.
                        // Both branches make the same call, and parse errors are only logged.
                        try
                        {
                            if (textDocument != null)
                                parserService.ParseFile(item);
                            else
                                parserService.ParseFile(item);
                        }
                        catch (Exception ex)
                        {
                            IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            handledExceptionService.LogExceptionHandler(ex);
                        }
                    }
                    else
                    {
                        // An Update record for a file missing from the project marks a file that
                        // the change removed, so restoring the earlier state brings it back. A
                        // Backup record for a missing file is skipped.
                        if (operation == FileBackupAction.Update)
                        {
                            outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  Restoring project file '{0}' ...\n", fileName));
                            // Looks the file up again through the projectService field rather than
                            // the local IProjectService.
                            IProjectFile newProjectFile = this.projectService.GetProjectFileByFileName(null, fileName);

                            if (newProjectFile != null)
                            {
                                FileUtilityService.SaveFileContentToProject(temporaryFileName, newProjectFile);
                            }
                            else
                            {
                                // When no project file is found, the stored copy is copied
                                // straight onto the path, overwriting any file already there.
                                File.Copy(temporaryFileName, fileName, true);
                            }

                            // add project file to solution
                            IProject activeProject = this.projectService.CurrentOpenSolution.Projects[solutionFullName];

                            // The file is added only to the project whose file name was stored in
                            // Label; when no such project is loaded, the file stays on disk but
                            // outside the solution.
                            if (activeProject != null)
                            {
                                this.projectService.AddProjectItemFromFile(activeProject, fileName, false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reported per record, so the remaining records are still processed.
                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledExceptionService.HandledExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Creates a backup of the modified files.
        /// </summary>
        /// <param name="projectFileMemberRegionsList">The list of project file member regions to backup.</param>
        /// <param name="operation">The operation to backup.</param>
        public void Backup(ProjectFileMemberRegionsListDictionary projectFileMemberRegionsList, HistoryItemOperation operation)
        {
            // Snapshots every project file in the list into one entry, so a single undo covers all
            // of them. A null or empty list records nothing.
            if (runUnitTesting)
                return;

            if (projectFileMemberRegionsList != null)
            {
                // The count check keeps an empty list from creating an empty history entry.
                if (projectFileMemberRegionsList.Count > 0)
                {
                    int fileCount = projectFileMemberRegionsList.Count;
                    HistoryEntry projectFilesData =
                        new HistoryEntry(fileCount);

                    for (int i = 0; i < fileCount; i++)
                    {
                        // Null project files are skipped by SaveProjectFileXml, so the entry can
                        // end up shorter than the list.
                        SaveProjectFileXml(projectFilesData, projectFileMemberRegionsList[i].ProjectFile);
                    }

                    // Only an entry with at least one record is recorded and saved.
                    if (projectFilesData.Count > 0)
                    {
                        PerformBackup(projectFilesData, operation);
                        SaveBackupFile();
                    }
                }
            }
        }

        /// <summary>
        /// Creates a backup of the modified file.
        /// </summary>
        /// <param name="projectFile">The project file to backup.</param>
        /// <param name="projectFileRegions">The project file regions to backup.</param>
        /// <param name="operation">The operation to backup.</param>
        public void Backup(IProjectFile projectFile, ProjectFileSortedRegionsDictionary projectFileRegions,
            HistoryItemOperation operation)
        {
            // Records the given file together with the files of the regions as one change. A null
            // projectFile records nothing, even when regions are given.
            if (runUnitTesting)
                return;

            if (projectFile != null)
            {
                HistoryEntry projectFilesData = null;

                if (projectFileRegions != null)
                {
                    // The argument is the region count plus one, for the main file.
                    projectFilesData = new HistoryEntry(projectFileRegions.Count + 1);
                }
                else
                {
                    projectFilesData = new HistoryEntry(1);
                }

                // The main file is always the first record, whatever the order of the regions.
                SaveProjectFileXml(projectFilesData, projectFile);

                if (projectFileRegions != null)
                {
                    if (projectFileRegions.Count > 0)
                    {
                        int fileCount = projectFileRegions.Count;

                        for (int i = 0; i < fileCount; i++)
                        {
                            // Regions that point at the same file object as projectFile are
                            // skipped, so the main file is not snapshotted twice; the comparison
                            // uses object references.
                            if (projectFileRegions[i].ProjectFile != projectFile)
                                SaveProjectFileXml(projectFilesData, projectFileRegions[i].ProjectFile);
                        }
                    }
                }

                // Always true after the main file was added, unless SaveProjectFileXml skipped it.
                if (projectFilesData.Count > 0)
                {
                    PerformBackup(projectFilesData, operation);
                    SaveBackupFile();
                }
            }
        }

        /// <summary>
        /// Creates a backup of the modified files.
        /// </summary>
        /// <param name="projectFileRegions">The project file regions to backup.</param>
        /// <param name="operation">The operation to backup.</param>
        public void Backup(ProjectFileSortedRegionsDictionary projectFileRegions,
            HistoryItemOperation operation)
        {
            // Same as the list overload, but the files come from a region dictionary; a null or
            // empty dictionary records nothing.
            if (runUnitTesting)
                return;

            if (projectFileRegions != null)
            {
                if (projectFileRegions.Count > 0)
                {
                    int fileCount = projectFileRegions.Count;
                    HistoryEntry projectFilesData =
                        new HistoryEntry(fileCount);

                    for (int i = 0; i < fileCount; i++)
                    {
                        // A file that appears in several regions is snapshotted once per region
                        // here; nothing removes duplicates.
                        SaveProjectFileXml(projectFilesData, projectFileRegions[i].ProjectFile);
                    }

                    if (projectFilesData.Count > 0)
                    {
                        PerformBackup(projectFilesData, operation);
                        SaveBackupFile();
                    }
                }
            }
        }

        /// <summary>
        /// Backup single modified file.
        /// </summary>
        /// <param name="projectFile">The project file to backup.</param>
        /// <param name="operation">The operation to backup</param>
        public void Backup(IProjectFile projectFile, HistoryItemOperation operation)
        {
            // Records and saves one file as one change, without the null and count checks the
            // other overloads make.
            if (runUnitTesting)
                return;

            // The entry is built with 1 as its argument; SaveProjectFileXml adds the record.
            HistoryEntry projectFilesData = new HistoryEntry(1);
            SaveProjectFileXml(projectFilesData, projectFile);
            PerformBackup(projectFilesData, operation);
            SaveBackupFile();
        }

        /// <summary>
        /// Backup multiple project files.
        /// </summary>
        /// <param name="projectFiles">The project files to backup.</param>
        /// <param name="addedFileName">The additionaly file name to backup.</param>
        /// <param name="operation">The operation to backup</param>
        public void Backup(ProjectFileCollection projectFiles, string addedFileName, HistoryItemOperation operation)
        {
            // Snapshots the given files and adds an Update record for addedFileName, so an undo
            // can remove the added file and a redo can re-add it.
            if (runUnitTesting)
                return;

            // The entry starts with 1 as its argument and grows as records are added.
            HistoryEntry projectFilesData = new HistoryEntry(1);

            if (projectFiles != null)
            {
                int fileCount = projectFiles.Count;

                for (int i = 0; i < fileCount; i++)
                {
                    SaveProjectFileXml(projectFilesData, projectFiles[i]);
                }

                // The project is taken from the first file, so projectFiles must contain at least
                // one file; the added file is labeled with that project's file name.
                SaveProjectFileXml(projectFilesData, addedFileName, projectFiles[0].Project.FileName);

                PerformBackup(projectFilesData, operation);
                SaveBackupFile();
            }
        }

        /// <summary>
        /// Backup multiple project files.
        /// </summary>
        /// <param name="projectFileRegions">The project file regions to backup.</param>
        /// <param name="addedFileName">The additionaly file name to backup.</param>
        /// <param name="operation">The operation to backup</param>
        public void Backup(ProjectFileSortedRegionsDictionary projectFileRegions, string addedFileName,
            HistoryItemOperation operation)
        {
            // Region variant of the previous overload: every region's file is snapshotted, then
            // the added file is recorded with the project of the first region's file.
            if (runUnitTesting)
                return;

            if (projectFileRegions != null)
            {
                if (projectFileRegions.Count > 0)
                {
                    int fileCount = projectFileRegions.Count;
                    HistoryEntry projectFilesData =
                        new HistoryEntry(fileCount);

                    for (int i = 0; i < fileCount; i++)
                    {
                        SaveProjectFileXml(projectFilesData, projectFileRegions[i].ProjectFile);
                    }

                    // The added file is always tied to the project of the first region, even when
                    // the regions span several projects.
                    SaveProjectFileXml(projectFilesData, addedFileName, projectFileRegions[0].ProjectFile.Project.FileName);

                    PerformBackup(projectFilesData, operation);
                    SaveBackupFile();
                }
            }
        }

        #endregion backup and restore

        #region event methods

        /// <summary>
        /// Creates the backup file when the user opens a solution
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void OnSolutionOpened(object sender, SolutionEventArgs e)
        {
            // Discards the previous solution's history, then loads the history file of the new
            // solution if both its directory and the file already exist.
            if (runUnitTesting)
                return;

            // clear the data set
            backupFileName = null;
            backupFileData = null;

            // Resolved from RootPath; if that is null or missing, no history path is set.
            string rootOutputDirectory = null;
            if (FileUtilityService.RootPath != null)
            {
                if (Directory.Exists(FileUtilityService.RootPath))
                {
                    // Passing false only builds the path and does not create the directory, so
                    // merely opening a solution writes nothing to disk.
                    rootOutputDirectory = GetBackupFileRoot(FileUtilityService.RootPath, false);
                }
            }

            if (rootOutputDirectory != null)
            {
                // The path is accepted only if the backup directory already exists.
                if (Directory.Exists(rootOutputDirectory))
                {
                    backupFileName = Path.Combine(rootOutputDirectory, Constants.HistoryFileName);
                }
            }

            if (backupFileName != null)
            {
                // An existing history file is loaded through the BackupFileName property; if
                // loading fails, backupFileData stays null and BackupFileData retries later.
                if (File.Exists(backupFileName))
                {
                    backupFileData = LoadBackupFile(BackupFileName);
                    return;
                }
            }

            // Without a history file the state starts as an empty in-memory list with no path; the
            // first save resolves and creates the path through BackupFileName.
            backupFileName = null;
            backupFileData = new HistoryList(1);
        }

        /// <summary>
        /// Saves the backup file
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        private void OnSolutionClosed(object sender, SolutionEventArgs e)
        {
            // Writes the history again only when a save was in progress, then forgets the closed
            // solution's state.
            if (runUnitTesting)
                return;

            // save the data set
            if (inBackup)
            {
                // Goes straight to the static writer, bypassing the inBackup guard in
                // SaveBackupFile().
                SaveBackupFile(BackupFileName, backupFileData);
            }

            // After this, CanUndo and CanRedo are false until another solution is opened.
            backupFileName = null;
            backupFileData = null;
        }

        #endregion event methods

        #region methods

        /// <summary>
        /// Perform backup operation.
        /// </summary>
        /// <param name="projectFilesData">The backed up project files.</param>
        /// <param name="operation">The operation to backup.</param>
        private void PerformBackup(HistoryEntry projectFilesData, HistoryItemOperation operation)
        {
            // Uses the BackupFileData property so a history list exists even when no solution
            // event has created one.
            if (BackupFileData != null)
            {
                BackupFileData.RecordChange(projectFilesData, operation);
                // The cursor is moved one step forward after each recorded change, so
                // UndoOperation and UndoAndPop read the new entry at Cursor - 1.
                BackupFileData.Cursor = BackupFileData.Cursor + 1;
            }
        }

        /// <summary>
        /// Saves the backup file
        /// </summary>
        private void SaveBackupFile()
        {
            // The flag stops a save from starting while another is running; a nested call simply
            // does nothing.
            if (!inBackup)
            {
                inBackup = true;

                // save the backup file
                SaveBackupFile(BackupFileName, backupFileData);

                // The flag is cleared after the write; the static writer handles its own
                // exceptions.
                inBackup = false;
            }
        }

        /// <summary>
        /// Saves the backup file to the disk
        /// </summary>
        /// <param name="filePath">backup file name</param>
        /// <param name="backupFile">backup data</param>
        private static void SaveBackupFile(string filePath, HistoryList backupFile)
        {
            // Does nothing without a path. The layout is an Int32 entry count and Int32 cursor,
            // then per entry an Int16 operation and Int32 record count, then per record the copy,
            // name, Int16 action and label.
            if (filePath != null)
            {
                BinaryWriter writer = null;

                try
                {
                    // OpenOrCreate does not truncate the file, but LoadBackupFile reads exactly
                    // the counts written at the front, so bytes left over from a longer earlier
                    // file are never read.
                    writer = new BinaryWriter(new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None));
                    int historyCount = backupFile.Count;

                    // Count and cursor come first, because the reader needs the count to size and
                    // drive its loop.
                    writer.Write(historyCount);
                    writer.Write(backupFile.Cursor);

                    for (int i = 0; i < historyCount; i++)
                    {
                        HistoryEntry history = backupFile[i];
                        int projectFilesCount = history.Count;

                        // Enums are stored as Int16, so LoadBackupFile must read them back with
                        // ReadInt16 in the same position.
                        writer.Write((short)history.Operation);
                        writer.Write(projectFilesCount);

                        for (int j = 0; j < projectFilesCount; j++)
                        {
                            HistoryRecord projectFileData = history[j];

                            // BinaryWriter stores each string with a length prefix and throws on
                            // null, which is why records always set Label, at least to an empty
                            // string.
                            writer.Write(projectFileData.Value);
                            writer.Write(projectFileData.Name);

                            writer.Write((short)projectFileData.Target);

                            writer.Write(projectFileData.Label);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed write is only reported, so the file on disk may be partly written.
                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledExceptionService.HandledExceptionHandler(ex);
                }
                finally
                {
                    if (writer != null)
                    {
                        // Closing the writer also closes the underlying file stream, and runs on
                        // success and on failure alike.
                        writer.Close();
                        writer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the backup file
        /// </summary>
        /// <param name="filePath">backup file name</param>
        /// <returns>backup data set</returns>
        private static HistoryList LoadBackupFile(string filePath)
        {
            // Reads the layout written by SaveBackupFile, field by field and in the same order.
            HistoryList backupFile = null;

            if (filePath != null)
            {
                BinaryReader reader = null;

                try
                {
                    // FileShare.Read lets other readers open the file at the same time, but not
                    // writers.
                    reader = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
                    int historyCount = reader.ReadInt32();

                    // The stored entry count is passed to the list and drives the loop; the cursor
                    // is restored exactly as saved.
                    backupFile = new HistoryList(historyCount);
                    backupFile.Cursor = reader.ReadInt32();

                    // read history entries
                    for (int i = 0; i < historyCount; i++)
                    {
                        // Int16 values are cast back to the enums they were written from, the
                        // operation first.
                        HistoryItemOperation operation = (HistoryItemOperation)reader.ReadInt16();
                        int projectFilesCount = reader.ReadInt32();

                        HistoryEntry history = new HistoryEntry(projectFilesCount);
                        history.Operation = operation;      // preserve the operation (context)

                        // read project file entries
                        for (int j = 0; j < projectFilesCount; j++)
                        {
                            HistoryRecord projectFileData = new HistoryRecord();

                            // Reads the record in write order: copy, name, action, label.
                            projectFileData.Value = reader.ReadString();
                            projectFileData.Name = reader.ReadString();
                            projectFileData.Target = (FileBackupAction)reader.ReadInt16();
                            projectFileData.Label = reader.ReadString();

                            history.Add(projectFileData);
                        }

                        backupFile.Add(history);
                    }
                }
                catch (Exception ex)
                {
                    // On a read error the method returns what it built so far, so a damaged file
                    // yields a shorter history rather than none, unless the file could not be
                    // opened at all.
                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    handledExceptionService.HandledExceptionHandler(ex);
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                        reader = null;
                    }
                }
            }

            // Null when filePath is null or the file could not be opened.
            return backupFile;
        }

        /// <summary>
        /// Gets the temporary name a backup file is saved to.
        /// </summary>
        /// <param name="internalBackupFile">The directory of the original file.</param>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The temporary name.</returns>
        private static string GetTemporaryBackupFileName(string internalBackupFile, string identifier)
        {
            // The file name is the identifier, a dot, and the current local time in
            // yyyy-MM-dd.HH-mm-ss.ffff form, so "Main.cs" becomes "Main.cs." followed by that
            // timestamp.
            string temporaryFile = string.Format(CultureInfo.InvariantCulture, FileNameTemplate, identifier,
                DateTime.Now.ToString("yyyy-MM-dd.HH-mm-ss.ffff", CultureInfo.InvariantCulture));
            // The copy goes into the hidden backup directory next to the original file, which is
            // created if missing; the separator added by GetBackupFileRoot makes plain
            // concatenation work.
            return GetBackupFileRoot(internalBackupFile, true) + temporaryFile;
        }

        /// <summary>
        /// Gets the root a backup file is saved to.
        /// </summary>
        /// <param name="internalBackupFile">The directory of the original file.</param>
        /// <param name="hidden">Indicates whether a missing directory will be created and marked hidden.</param>
        /// <returns>The file root name.</returns>
        private static string GetBackupFileRoot(string internalBackupFile, bool hidden)
        {
            string rootOutputDirectory;
            // A trailing separator is appended so callers can add a file name with string
            // concatenation.
            rootOutputDirectory = Path.Combine(internalBackupFile, Constants.BackupDirectory) +
                Path.DirectorySeparatorChar.ToString();

            // Only the hidden variant creates the directory; with false the path is returned
            // whether or not it exists.
            if (hidden)
            {
                if (!Directory.Exists(rootOutputDirectory))
                {
                    // Setting Attributes replaces the new directory's attribute set with Hidden.
                    Directory.CreateDirectory(rootOutputDirectory).Attributes = FileAttributes.Hidden;
                }
            }

            // Returned with its trailing separator.
            return rootOutputDirectory;
        }

        /// <summary>
        /// Saves the project file.
        /// </summary>
        /// <param name="projectFilesData">The project files data.</param>
        /// <param name="projectFile">The project file.</param>
        private static void SaveProjectFileXml(HistoryEntry projectFilesData, IProjectFile projectFile)
        {
            // Null files are ignored, so callers may end up with fewer records than files.
            if (projectFile != null)
            {
                string externalFileName = projectFile.FullName;

                // The file name with extension serves as the identifier of the timestamped copy.
                string identifier = Path.GetFileName(externalFileName);
                string temporaryName = GetTemporaryBackupFileName(Path.GetDirectoryName(externalFileName), identifier);

                string fileContent = string.Empty;

                // A copy is written only when the file exists on disk; otherwise the record still
                // names a copy that was never created.
                if (File.Exists(externalFileName))
                {
                    FileUtilityService.GetProjectItemContent(projectFile, out fileContent);
                    FileUtilityService.SaveContentToFile(temporaryName, fileContent);
                }

                HistoryRecord element = new HistoryRecord();
                string externalPath = FileUtilityService.RootPath;

                // Both paths are stored relative to RootPath when it exists, matching how
                // PrepareRestoreFiles and RestoreFiles turn them back into absolute paths.
                if (externalPath.Length > 0)
                {
                    if (Directory.Exists(externalPath))
                    {
                        externalFileName = FileUtilityService.AbsoluteToRelativePath(externalPath, externalFileName);

                        if (temporaryName.Length > 0)
                            temporaryName = FileUtilityService.AbsoluteToRelativePath(externalPath, temporaryName);
                    }
                }

                element.Name = externalFileName;
                element.Value = temporaryName;
                // Backup marks a plain content snapshot; Label stays empty because no project
                // needs to be remembered.
                element.Target = FileBackupAction.Backup;
                element.Label = string.Empty;
                projectFilesData.Add(element);
            }
        }

        /// <summary>
        /// Saves the project file.
        /// </summary>
        /// <param name="projectFilesData">The project files data.</param>
        /// <param name="file">The file that is not associated with a project.</param>
        /// <param name="solutionFullName">The file name of the project the file is added to.</param>
        private static void SaveProjectFileXml(HistoryEntry projectFilesData, string file, string solutionFullName)
        {
            // Records a file that an operation adds: its disk content is copied and the record is
            // tagged so it can later be deleted or re-added.
            string externalFileName = file;

            string identifier = Path.GetFileName(externalFileName);
            string temporaryName = GetTemporaryBackupFileName(Path.GetDirectoryName(externalFileName), identifier);

            string fileContent = string.Empty;

            // Reads the file straight from disk, because it does not belong to a project yet.
            if (File.Exists(file))
            {
                FileUtilityService.GetContentFromFile(file, out fileContent);
                FileUtilityService.SaveContentToFile(temporaryName, fileContent);
            }

            HistoryRecord element = new HistoryRecord();
            string externalPath = FileUtilityService.RootPath;

            if (externalPath.Length > 0)
            {
                if (Directory.Exists(externalPath))
                {
                    // The file, its copy and the project file name are all made relative to
                    // RootPath, so RestoreFiles can resolve the label to a project again.
                    file = FileUtilityService.AbsoluteToRelativePath(externalPath, file);

                    if (temporaryName.Length > 0)
                        temporaryName = FileUtilityService.AbsoluteToRelativePath(externalPath, temporaryName);

                    if (solutionFullName.Length > 0)
                        solutionFullName = FileUtilityService.AbsoluteToRelativePath(externalPath, solutionFullName);
                }
            }

            element.Name = file;
            element.Value = temporaryName;
            // Update plus the project label are what RestoreFiles uses to delete the file from, or
            // add it back to, that project.
            element.Target = FileBackupAction.Update;
            element.Label = solutionFullName;
            projectFilesData.Add(element);
        }
        #endregion methods
    }
}
