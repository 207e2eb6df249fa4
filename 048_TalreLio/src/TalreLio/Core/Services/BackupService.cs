/*
 * Records and replays file-level undo/redo history for edits made to project files. Each Backup
 * overload copies the current content of the affected files into timestamped backup files in a
 * hidden folder beside them, collects one record per file into a HistoryEntry, pushes it onto a
 * HistoryStack through BackupHistoryItem and then rewrites the whole stack to a binary history
 * file. Undo and Redo take the entry at CurrentPosition, snapshot the files it names with
 * GetHistoryItemProjectFiles, write the backups back with RestoreOperation, and store the snapshot
 * in the entry's place so the opposite command can reverse it. Solution open and close events
 * reset the shared fileName and listOfHistory fields and reload the history file.
 * InitializeService must run first, and the commands and Backup overloads return at once when the
 * RunUnitTesting property was true at that point.
 */
using System;
using System.Globalization;
using System.IO;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Win32;
using TalreLio.Core.Utils;
using App.PropertyFiles;
using EnvDTE;
using EnvDTE80;

namespace TalreLio.Core.Services
{
	/// <summary>
	/// Holds the history of one solution at a time; a null listOfHistory means it is not yet
	/// loaded, and a null fileName means no history file is known, which keeps CanUndo and CanRedo
	/// false.
	/// </summary>
	public sealed class BackupService : AbstractService, IBackupService
	{
		/// <summary>
		/// Backup file names are the source name without its extension, a dot, then the timestamp,
		/// so Foo.cs gives Foo.&lt;timestamp&gt;.
		/// </summary>
		private const string dateFormat = "{0}.{1}";
		private OutputViewService outputViewService;
		/// <summary>
		/// CurrentPosition counts the entries currently applied: entries below it can be undone,
		/// and the entry at it is the next to redo.
		/// </summary>
		private HistoryStack listOfHistory;
		private string fileName;
		private ProjectService projectService;
		/// <summary>
		/// Re-entrance guard around writing the history file; the solution-closed handler also
		/// reads it.
		/// </summary>
		private bool isSaving;
		/// <summary>
		/// Copied once from the RunUnitTesting property in InitializeService; when true, Undo,
		/// Redo, UndoAndPop, the Backup overloads and both solution handlers do nothing.
		/// </summary>
		private bool isRunningTest;

		public BackupService() {
		}

		/// <summary>
		/// Names the most recently applied entry, at index CurrentPosition - 1, by the attribute
		/// text of its operation's enum member; with CurrentPosition 3 it reads entry 2.
		/// </summary>
		public string UndoOperation {
			get {
				if(listOfHistory != null) {
					HistoryEntry item = listOfHistory[listOfHistory.CurrentPosition - 1];
					return EnumHelper.GetAttributeNameByEnumMemberName(typeof(HistoryItemOperation), item.Operation.ToString());
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// Names the entry that Redo would apply next, the one at CurrentPosition itself.
		/// </summary>
		public string RedoOperation {
			get {
				if(listOfHistory != null) {
					HistoryEntry item = listOfHistory[listOfHistory.CurrentPosition];
					return EnumHelper.GetAttributeNameByEnumMemberName(typeof(HistoryItemOperation), item.Operation.ToString());
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// True only when a history file path is set and at least one entry sits below
		/// CurrentPosition; for example, Count 3 with CurrentPosition 0 gives false.
		/// </summary>
		public bool CanUndo {
			get {
				if(fileName != null)
				if(listOfHistory != null)
				if(listOfHistory.Count > 0)
					return (listOfHistory.CurrentPosition > 0);
				return false;
			}
		}

		/// <summary>
		/// True while CurrentPosition indexes an existing entry: with Count 3, positions 0 to 2
		/// give true, and position 3, reached after all three are applied, gives false.
		/// </summary>
		public bool CanRedo {
			get {
				if(fileName != null)
				if(listOfHistory != null)
				if(listOfHistory.Count > 0)
				if(listOfHistory.CurrentPosition >= 0)
					return (listOfHistory.CurrentPosition <= listOfHistory.Count - 1);
				return false;
			}
		}

		/// <summary>
		/// Resolves the history file path lazily: when no path is cached or the cached file is
		/// missing, it rebuilds the path under RootPath and creates the hidden backup directory if
		/// needed. It stays null when RootPath is null or absent. The file itself is created by the
		/// first SerializeHistoryFile call.
		/// </summary>
		private string FileName {
			get {
				if(this.fileName == null || !File.Exists(this.fileName)) {
					string backupDir = null;
					if(FileUtilityService.RootPath != null)
					if(Directory.Exists(FileUtilityService.RootPath))
						backupDir = GetBackupDirectory(FileUtilityService.RootPath, true);
					if(backupDir != null) {
						this.fileName = Path.Combine(backupDir, Constants.HistoryFileName);
					}
				}
				return this.fileName;
			}
		}

		/// <summary>
		/// Loads the stack on first use: from the history file when the cached path exists on disk,
		/// otherwise as a new empty stack. It checks the fileName field rather than the property,
		/// so reading it never creates the backup directory. When DeserializeHistoryFile returns
		/// null, listOfHistory stays null, which BackupHistoryItem checks.
		/// </summary>
		private HistoryStack FileContent {
			get {
				if(this.listOfHistory == null) {
					if(this.fileName != null && File.Exists(this.fileName)) {
						this.listOfHistory = DeserializeHistoryFile(FileName);
					} else {
						this.listOfHistory = new HistoryStack(1);
					}
				}
				return this.listOfHistory;
			}
		}

		/// <summary>
		/// Fetches the services by concrete type and subscribes to solution events; Undo, Redo,
		/// UndoAndPop and RestoreOperation use the output and project services stored here, so they
		/// cannot work before this runs.
		/// </summary>
		public override void InitializeService()
		{			
			IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));			
			isRunningTest = propertyService.GetProperty("RunUnitTesting", false);
			outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
			projectService = (ProjectService)ServiceManager.Services.GetService(typeof(ProjectService));
			projectService.SolutionOpened += new SolutionEventHandler((ProjectService_SolutionOpened));
			projectService.SolutionClosed += new SolutionEventHandler(projectService_SolutionClosed);
		}

		public override void UnloadService()
		{
			// Unsubscribing with new delegate instances works because delegates compare equal by
			// target and method.
			if(projectService != null) {
				projectService.SolutionOpened -= new SolutionEventHandler(ProjectService_SolutionOpened);
				projectService.SolutionClosed -= new SolutionEventHandler(projectService_SolutionClosed);
			}
			Clear();
			outputViewService = null;
			projectService = null;
		}

		/// <summary>
		/// BeginBackup, AddFile, Commit and Rollback all throw NotSupportedException; history is
		/// recorded through the Backup overloads instead.
		/// </summary>
		public void BeginBackup()
		{
			throw new NotSupportedException();
		}

		public void AddFile(IProjectFile projectFile)
		{
			throw new NotSupportedException();
		}

		public void Commit()
		{
			throw new NotSupportedException();
		}

		public void Rollback()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Drops the in-memory state without writing it. Because fileName is now null, the next
		/// FileContent read starts an empty stack instead of loading the file, and CanUndo and
		/// CanRedo report false.
		/// </summary>
		public void Clear()
		{
			isSaving = false;
			listOfHistory = null;
			fileName = null;
		}

		/// <summary>
		/// Undoes and removes the last entry. With restoreFiles false, the files are left alone and
		/// only the history is trimmed and saved. With restoreFiles true, RestoreOperation runs
		/// with isUndo set, which removes added files from the project and reparses the others but
		/// does not copy backup content back.
		/// </summary>
		public void UndoAndPop(bool restoreFiles)
		{
			if(isRunningTest)
				return;
			if(restoreFiles) {
				outputViewService.AddRow("\n  ------ Undo operation started: ------\n\n");
			}
			HistoryEntry item;
			try {
				// The position is lowered first so it points at the entry being undone; that entry
				// and those above it are then dropped, so this undo cannot be redone.
				listOfHistory.CurrentPosition = listOfHistory.CurrentPosition - 1;
				item = listOfHistory[listOfHistory.CurrentPosition];
				IUndoContextService undoContextService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
				undoContextService.AbortUndoContext();
				if(restoreFiles) {
					RestoreOperation(item, true);
				}
				listOfHistory.RemoveFrom(listOfHistory.CurrentPosition);
				SaveHistoryFile();
				if(restoreFiles) {
					outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Undo operation was done successfully.\n");
					outputViewService.ClearTasksInTaskList();
				}
			} catch(IndexOutOfRangeException) {
			} catch(Exception ex) {
				// Other exceptions are reported, and echoed to the output pane only when
				// restoreFiles is set; an IndexOutOfRangeException, caught just above, ends the
				// method with no report at all. Either way CurrentPosition keeps its lowered
				// value.
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
				if(restoreFiles) {
					outputViewService.AddRow(String.Format(CultureInfo.InvariantCulture, "  error: {0}\n", ex.Message));
					outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Undo operation failed\n");
				}
			}
			// The output panes are activated even when restoreFiles is false and nothing was
			// written to them.
			outputViewService.ActivateOutputPanes(false);
		}

		/// <summary>
		/// Reapplies the entry at CurrentPosition. The snapshot of the current files is taken
		/// before RestoreOperation overwrites them; after the restore it replaces the entry, so a
		/// later Undo writes back what was there before this redo. For example, with Count 3 and
		/// CurrentPosition 2, entry 2 is restored and swapped, the position becomes 3 and CanRedo
		/// turns false.
		/// </summary>
		public void Redo()
		{
			if(isRunningTest)
				return;
			outputViewService.Clear();
			outputViewService.AddRow("\n  ------ Redo operation started: ------\n\n");
			try {
				HistoryItemOperation operation;
				HistoryEntry itemListDictionary = GetHistoryItemProjectFiles(out operation);
				HistoryEntry item = listOfHistory[listOfHistory.CurrentPosition];
				RestoreOperation(item, false);
				// The snapshot holds one record per record of the entry, so it is empty only when
				// the entry had none; the entry is then left unchanged.
				if(itemListDictionary.Count > 0) {
					listOfHistory.SetHistoryItem(listOfHistory.CurrentPosition, itemListDictionary);
					listOfHistory[listOfHistory.CurrentPosition].SetOperation(operation);
				}
				listOfHistory.CurrentPosition = listOfHistory.CurrentPosition + 1;
				// Same guarded write as SaveHistoryFile.
				if(!isSaving) {
					isSaving = true;
					SerializeHistoryFile(FileName, listOfHistory);
					isSaving = false;
				}
				outputViewService.ClearTasksInTaskList();
				outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Redo operation was done successfully.\n");
			} catch(Exception ex) {
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
				outputViewService.AddRow(String.Format(CultureInfo.InvariantCulture, "  error: {0}\n", ex.Message));
				outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Redo operation failed\n");
			}
			outputViewService.ActivateOutputPanes(false);
		}

		/// <summary>
		/// Steps back first so CurrentPosition points at the entry being undone, then swaps it with
		/// a snapshot of the current files as Redo does. The position is not raised again, so the
		/// swapped entry becomes the next redo: CurrentPosition 3 becomes 2, entry 2 is restored,
		/// and RedoOperation now names it. Unlike UndoAndPop, this passes isUndo false, so backup
		/// content is written into the files.
		/// </summary>
		public void Undo()
		{
			if(isRunningTest)
				return;
			outputViewService.Clear();
			outputViewService.AddRow("\n  ------ Undo operation started: ------\n\n");
			try {
				listOfHistory.CurrentPosition = listOfHistory.CurrentPosition - 1;
				HistoryItemOperation operation;
				HistoryEntry itemListDictionary = GetHistoryItemProjectFiles(out operation);
				HistoryEntry item = listOfHistory[listOfHistory.CurrentPosition];
				RestoreOperation(item, false);
				if(itemListDictionary.Count > 0) {
					listOfHistory.SetHistoryItem(listOfHistory.CurrentPosition, itemListDictionary);
					listOfHistory[listOfHistory.CurrentPosition].SetOperation(operation);
				}
				SaveHistoryFile();
				outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Undo operation was done successfully.\n");
				outputViewService.ClearTasksInTaskList();
			} catch(Exception ex) {
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
				outputViewService.AddRow(String.Format(CultureInfo.InvariantCulture, "  error: {0}\n", ex.Message));
				outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Undo operation failed\n");
			}
			outputViewService.ActivateOutputPanes(false);
		}

		/// <summary>
		/// Records one entry for the files of a member-region list. Each item's file is backed up
		/// even when an earlier item named the same file. Nothing is pushed or saved when the list
		/// is null or empty or yields no records.
		/// </summary>
		public void Backup(ProjectFileMemberRegionsListDictionary projectFileMemberRegionsList, HistoryItemOperation operation)
		{
			if(isRunningTest)
				return;
			if(projectFileMemberRegionsList != null) {
				if(projectFileMemberRegionsList.Count > 0) {
					int count = projectFileMemberRegionsList.Count;
					HistoryEntry itemListDictionary = new HistoryEntry(count);
					for(int i = 0; i < count; i++) {
						AddProjectFile(itemListDictionary, projectFileMemberRegionsList[i].ProjectFile);
					}
					if(itemListDictionary.Count > 0) {
						BackupHistoryItem(itemListDictionary, operation);
						SaveHistoryFile();
					}
				}
			}
		}

		/// <summary>
		/// Puts the given file first, then adds region files, skipping only those equal to it;
		/// capacity is sized for the regions plus that file. Region files repeated among themselves
		/// are each recorded.
		/// </summary>
		public void Backup(IProjectFile projectFile, ProjectFileSortedRegionsDictionary projectFileRegions, HistoryItemOperation operation)
		{
			if(isRunningTest)
				return;
			if(projectFile != null) {
				HistoryEntry itemListDictionary = null;
				if(projectFileRegions != null) {
					itemListDictionary = new HistoryEntry(projectFileRegions.Count + 1);
				} else {
					itemListDictionary = new HistoryEntry(1);
				}
				AddProjectFile(itemListDictionary, projectFile);
				if(projectFileRegions != null) {
					if(projectFileRegions.Count > 0) {
						int count = projectFileRegions.Count;
						for(int i = 0; i < count; i++) {
							if(!Object.Equals(projectFileRegions[i].ProjectFile, projectFile)) {
								AddProjectFile(itemListDictionary, projectFileRegions[i].ProjectFile);
							}
						}
					}
				}
				if(itemListDictionary.Count > 0) {
					BackupHistoryItem(itemListDictionary, operation);
					SaveHistoryFile();
				}
			}
		}

		public void Backup(ProjectFileSortedRegionsDictionary projectFileRegions, HistoryItemOperation operation)
		{
			if(isRunningTest)
				return;
			if(projectFileRegions != null) {
				if(projectFileRegions.Count > 0) {
					int count = projectFileRegions.Count;
					HistoryEntry itemListDictionary = new HistoryEntry(count);
					for(int i = 0; i < count; i++) {
						AddProjectFile(itemListDictionary, projectFileRegions[i].ProjectFile);
					}
					if(itemListDictionary.Count > 0) {
						BackupHistoryItem(itemListDictionary, operation);
						SaveHistoryFile();
					}
				}
			}
		}

		/// <summary>
		/// There is no null check here: AddProjectFile skips a null file, so an entry with no
		/// records is still pushed and saved.
		/// </summary>
		public void Backup(IProjectFile projectFile, HistoryItemOperation operation)
		{
			if(isRunningTest)
				return;
			HistoryEntry itemListDictionary = new HistoryEntry(1);
			AddProjectFile(itemListDictionary, projectFile);
			BackupHistoryItem(itemListDictionary, operation);
			SaveHistoryFile();
		}

		/// <summary>
		/// Records the existing files plus one Compare record for a file being added, whose
		/// BackupFileName holds the project file path. That path comes from projectFiles[0], so the
		/// collection must hold at least one file; a null collection records nothing.
		/// </summary>
		public void Backup(ProjectFileCollection projectFiles, string addedFileName, HistoryItemOperation operation)
		{
			if(isRunningTest)
				return;
			HistoryEntry itemListDictionary = new HistoryEntry(1);
			if(projectFiles != null) {
				int count = projectFiles.Count;
				for(int i = 0; i < count; i++) {
					AddProjectFile(itemListDictionary, projectFiles[i]);
				}
				AddProjectFile(itemListDictionary, addedFileName, projectFiles[0].Project.FileName);
				BackupHistoryItem(itemListDictionary, operation);
				SaveHistoryFile();
			}
		}

		/// <summary>
		/// Region-dictionary form of the previous overload; the project path is taken from the
		/// first region's file.
		/// </summary>
		public void Backup(ProjectFileSortedRegionsDictionary projectFileRegions, string addedFileName, HistoryItemOperation operation)
		{
			if(isRunningTest)
				return;
			if(projectFileRegions != null) {
				if(projectFileRegions.Count > 0) {
					int count = projectFileRegions.Count;
					HistoryEntry itemListDictionary = new HistoryEntry(count);
					for(int i = 0; i < count; i++) {
						AddProjectFile(itemListDictionary, projectFileRegions[i].ProjectFile);
					}
					AddProjectFile(itemListDictionary, addedFileName, projectFileRegions[0].ProjectFile.Project.FileName);
					BackupHistoryItem(itemListDictionary, operation);
					SaveHistoryFile();
				}
			}
		}

		/// <summary>
		/// Looks for the history of the newly opened solution without creating the backup directory
		/// (isHidden false). If the history file exists it is loaded; otherwise fileName stays null
		/// and an empty stack is used, so CanUndo and CanRedo stay false until a Backup call makes
		/// the FileName property create the directory and file.
		/// </summary>
		private void ProjectService_SolutionOpened(object sender, SolutionEventArgs e)
		{
			if(isRunningTest)
				return;
			fileName = null;
			listOfHistory = null;
			string backupDir = null;
			if(FileUtilityService.RootPath != null) {
				if(Directory.Exists(FileUtilityService.RootPath))
					backupDir = GetBackupDirectory(FileUtilityService.RootPath, false);
			}
			if(backupDir != null) {
				if(Directory.Exists(backupDir))
					fileName = Path.Combine(backupDir, Constants.HistoryFileName);
			}
			if(fileName != null) {
				if(File.Exists(fileName)) {
					// FileName returns the cached path here, since the file was just found to
					// exist.
					listOfHistory = DeserializeHistoryFile(FileName);
					return;
				}
			}
			fileName = null;
			listOfHistory = new HistoryStack(1);
		}

		/// <summary>
		/// Writes the history only if a save is in progress when the close arrives; otherwise each
		/// command has already written it. The state is then dropped so the next solution starts
		/// fresh.
		/// </summary>
		private void projectService_SolutionClosed(object sender, SolutionEventArgs e)
		{
			if(isRunningTest)
				return;
			if(isSaving)
				SerializeHistoryFile(FileName, listOfHistory);
			fileName = null;
			listOfHistory = null;
		}

		/// <summary>
		/// FileContent loads or creates the stack on first use; CurrentPosition is advanced after
		/// the add so the new entry counts as applied and is the one Undo reaches next.
		/// </summary>
		private void BackupHistoryItem(HistoryEntry itemListDictionary, HistoryItemOperation operation)
		{
			if(FileContent != null) {
				FileContent.AddHistoryItem(itemListDictionary, operation);
				FileContent.CurrentPosition = FileContent.CurrentPosition + 1;
			}
		}

		/// <summary>
		/// isSaving stops a nested call from writing while a write is running; SerializeHistoryFile
		/// handles its own errors, so the flag is reset after a failed write too.
		/// </summary>
		private void SaveHistoryFile()
		{
			if(!isSaving) {
				isSaving = true;				
				SerializeHistoryFile(FileName, listOfHistory);
				isSaving = false;
			}
		}

		/// <summary>
		/// Builds the replacement entry used by Undo and Redo: for each record of the entry at
		/// CurrentPosition, it stores the file as it stands now. Files still found in the project
		/// get a fresh backup of their current content through AddProjectFile; records marked
		/// Compare keep that state and their stored project path. Records whose file is not in the
		/// project are copied unchanged. Each pass adds exactly one record, so index i of the new
		/// entry matches index i of the old one, which the Compare branch relies on.
		/// </summary>
		private HistoryEntry GetHistoryItemProjectFiles(out HistoryItemOperation operation)
		{
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			HistoryEntry item = listOfHistory[listOfHistory.CurrentPosition];
			operation = item.Operation;
			int itemCount = item.Count;
			HistoryEntry canUndoprojectFileMemberRegionsList = new HistoryEntry(itemCount);
			for(int i = 0; i < itemCount; i++) {
				string fileName = item[i].AbsoluteFileName;
				string backupFileName = item[i].BackupFileName;
				string rootPath = FileUtilityService.RootPath;
				// Stored paths are relative to RootPath whenever AddProjectFile found the root
				// directory, so they are turned back into absolute paths the same way before the
				// lookup.
				if(rootPath.Length > 0) {
					if(Directory.Exists(rootPath)) {
						fileName = FileUtilityService.RelativeToAbsolutePath(rootPath, fileName);
						if(backupFileName.Length > 0) {
							backupFileName = FileUtilityService.RelativeToAbsolutePath(rootPath, backupFileName);
						}
					}
				}
				IProjectFile projectFile = projectService.GetProjectFileByFileName(null, fileName);
				if(projectFile != null) {
					AddProjectFile(canUndoprojectFileMemberRegionsList, projectFile);
					if(item[i].FileCompare == BackupFileState.Compare) {
						canUndoprojectFileMemberRegionsList[i].FileCompare = BackupFileState.Compare;
						// Copied in its stored relative form, the form the serializer writes.
						canUndoprojectFileMemberRegionsList[i].BackupFileName = item[i].BackupFileName;
					}
				} else {
					canUndoprojectFileMemberRegionsList.Add(item[i]);
				}
			}
			return canUndoprojectFileMemberRegionsList;
		}

		/// <summary>
		/// Writes each record of an entry back to disk and into the project. AbsoluteFileName holds
		/// the edited file, RelativeFileName the backup copy, and, for Compare records,
		/// BackupFileName the project file path. Each record runs in its own try block, so a
		/// failing file is reported and the rest continue.
		/// </summary>
		private void RestoreOperation(HistoryEntry itemFileMemberRegions, bool isUndo)
		{
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			EnvDTE80.DTE2 applicationObject = ambienceAddInService.ApplicationObject;
			EnvDTE.Document activeDocument = null;
			// Any exception while reading ActiveDocument is ignored and treated as no active
			// document, which turns off caret restoring below.
			try {
				activeDocument = applicationObject.ActiveDocument;
			} catch {
			}
			string currentDocumentFileName = activeDocument == null ? String.Empty : activeDocument.FullName;
			for(int i = 0; i < itemFileMemberRegions.Count; i++) {
				try {
					BackupFileRecord canUndoProjectFileMemberRegion = itemFileMemberRegions[i];
					string absoluteFileName = canUndoProjectFileMemberRegion.AbsoluteFileName;
					string relativeFileName = canUndoProjectFileMemberRegion.RelativeFileName;
					BackupFileState fileCompare = canUndoProjectFileMemberRegion.FileCompare;
					string backupFileName = canUndoProjectFileMemberRegion.BackupFileName;
					string rootPath = FileUtilityService.RootPath;
					if(rootPath.Length > 0) {
						if(Directory.Exists(rootPath)) {
							absoluteFileName = FileUtilityService.RelativeToAbsolutePath(rootPath, absoluteFileName);
							if(relativeFileName.Length > 0) {
								relativeFileName = FileUtilityService.RelativeToAbsolutePath(rootPath, relativeFileName);
							}
							if(backupFileName.Length > 0) {
								backupFileName = FileUtilityService.RelativeToAbsolutePath(rootPath, backupFileName);
							}
						}
					}
					IProjectFile projectFile = projectService.GetProjectFileByFileName(null, absoluteFileName);
					if(projectFile != null) {
						// A Compare record for a file still in the project stands for a file that
						// was added, so it is removed from the solution; the COM references are
						// released even if Remove fails.
						if(fileCompare == BackupFileState.Compare) {
							EnvDTE.Solution solution = null;
							EnvDTE.ProjectItem projectItem = null;
							try {
								solution = ambienceAddInService.ApplicationObject.Solution;
								projectItem = solution.FindProjectItem(projectFile.FullName);
								projectItem.Remove();
							} finally {
								MemoryUtil.ReleaseComObject(ref projectItem);
								MemoryUtil.ReleaseComObject(ref solution);
							}								
							continue;
						}
						EnvDTE.TextDocument textDocument = ambienceAddInService.GetTextDocument(projectFile);
						// On the UndoAndPop path the file is only reparsed, with failures logged;
						// no backup content is written.
						if(isUndo) {
							try {
								IParseInformation parseInformation = parserService.ParseFile(projectFile);
							} catch(Exception ex) {
								IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
								handledExceptionService.LogExceptionHandler(ex);
							}
							continue;
						}
						// Save the state of a document
						EnvDTE.TextSelection textSelection = null;
						int line = 0;
						int lineOffset = 0;
						// The caret is remembered only when the file is the active document; the
						// string comparison is exact, so paths that differ in letter case do not
						// match.
						if(absoluteFileName == currentDocumentFileName) {
							textSelection = (EnvDTE.TextSelection)activeDocument.Selection;
							line = textSelection.ActivePoint.Line;
							lineOffset = textSelection.ActivePoint.LineCharOffset;
						}
						parserService.RemoveProjectFileFromParseInformation(projectFile);
						outputViewService.AddRow(String.Format(CultureInfo.InvariantCulture, "  Restoring project file '{0}' ...\n", projectFile.FullName));
						// Replaces the project file's content with the backup copy.
						FileUtilityService.SaveFileContentToProject(relativeFileName, projectFile);
						// Restore document state
						if(absoluteFileName == currentDocumentFileName) {
							textSelection = (EnvDTE.TextSelection)activeDocument.Selection;
							// When the remembered line is greater than the top line of the new
							// selection, the caret goes to column 1 of that top line. Otherwise
							// the old line and offset are tried, then column 1 of the old line,
							// with failures ignored.
							if(line > textSelection.TopPoint.Line) {
								try {
									textSelection.MoveToLineAndOffset(textSelection.TopPoint.Line, 1, false);
								} catch(System.Runtime.InteropServices.COMException) {
								}
							} else {
								try {
									textSelection.MoveToLineAndOffset(line, lineOffset, false);
								} catch(System.ArgumentException) {
									try {
										textSelection.MoveToLineAndOffset(line, 1, false);
									} catch(System.ArgumentException) {
									} catch(System.Runtime.InteropServices.COMException) {
									}
								} catch(System.Runtime.InteropServices.COMException) {
								}
							}
							// The selection's bottom point is scrolled to the centre of the view;
							// a COM failure there is ignored.
							EnvDTE.TextPoint textPoint = textSelection.BottomPoint;							
							try {
								textPoint.TryToShow(EnvDTE.vsPaneShowHow.vsPaneShowCentered, null);
							} catch(System.Runtime.InteropServices.COMException) {
							}
						}
						// Both branches parse the file the same way; parse failures are logged,
						// not reported.
						try {
							if(textDocument != null) {
								IParseInformation parseInformation = parserService.ParseFile(projectFile);
							} else {
								IParseInformation parseInformation = parserService.ParseFile(projectFile);
							}
						} catch(Exception ex) {
							IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
							handledExceptionService.LogExceptionHandler(ex);
						}
					} else if(fileCompare == BackupFileState.Compare) {
						// A Compare record whose file has left the project: the backup is written
						// back, through the project if the concrete project service still finds
						// the file, otherwise by copying it over the file on disk. The file is
						// then added again to the project named by BackupFileName, if that project
						// is open.
						outputViewService.AddRow(String.Format(CultureInfo.InvariantCulture, "  Restoring project file '{0}' ...\n", absoluteFileName));
						IProjectFile file = this.projectService.GetProjectFileByFileName(null, absoluteFileName);
						if(file != null) {
							FileUtilityService.SaveFileContentToProject(relativeFileName, file);
						} else {
							File.Copy(relativeFileName, absoluteFileName, true);
						}
						IProject project = this.projectService.CurrentOpenSolution.Projects[backupFileName];
						if(project != null) {
							this.projectService.AddProjectItemFromFile(project, absoluteFileName, false);
						}
					}
				} catch(Exception ex) {
					IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledExceptionService.HandledExceptionHandler(ex);
				}
			}
		}

		/// <summary>
		/// Places the backup in the hidden backup directory under the source file's own directory,
		/// creating it if needed. The timestamp goes down to ten-thousandths of a second; the
		/// extension is dropped, so Foo.cs and Foo.txt in one directory share a name prefix.
		/// </summary>
		private static string GetBackupFileName(string backupDir, string srcFile)
		{
			return Path.Combine(GetBackupDirectory(backupDir, true),
				String.Format(CultureInfo.CurrentCulture, dateFormat, srcFile, DateTime.Now.ToString("yyyy-MM-dd.HH-mm-ss.ffff", CultureInfo.CurrentCulture)));
		}

		/// <summary>
		/// Returns the backup directory path with a trailing separator. Only with isHidden true is
		/// the directory created, and the Hidden attribute is set only at creation; with false,
		/// nothing on disk changes.
		/// </summary>
		private static string GetBackupDirectory(string baseDirectory, bool isHidden)
		{
			string backupDir = Path.Combine(baseDirectory, Constants.BackupDirectory) + Path.DirectorySeparatorChar;
			if(isHidden) {
				if(!Directory.Exists(backupDir)) {
					DirectoryInfo backupDirectory = Directory.CreateDirectory(backupDir);
					backupDirectory.Attributes = FileAttributes.Hidden;
				}
			}
			return backupDir;
		}

		/// <summary>
		/// Backs up one project file and appends an Insert record. The content comes from the
		/// project item and is written only when the file exists on disk; otherwise the record
		/// still names a backup path with no file behind it. Both paths are stored relative to
		/// RootPath when that directory exists, so they can be resolved against the root again. A
		/// null file adds nothing.
		/// </summary>
		private static void AddProjectFile(HistoryEntry itemFileMemberRegions, IProjectFile projectFile)
		{
			if(projectFile != null) {
				string fileName = projectFile.FullName;
				string shortName = Path.GetFileNameWithoutExtension(fileName);
				string directory = Path.GetDirectoryName(fileName);
				string backupFile = GetBackupFileName(directory, shortName);
				string content = String.Empty;
				if(File.Exists(fileName)) {
					FileUtilityService.GetProjectItemContent(projectFile, out content);
					FileUtilityService.SaveContentToFile(backupFile, content);
				}
				BackupFileRecord projectFileMemberRegions = new BackupFileRecord();
				string rootPath = FileUtilityService.RootPath;
				if(rootPath.Length > 0) {
					if(Directory.Exists(rootPath)) {
						fileName = FileUtilityService.AbsoluteToRelativePath(rootPath, fileName);
						if(backupFile.Length > 0) {
							backupFile = FileUtilityService.AbsoluteToRelativePath(rootPath, backupFile);
						}
					}
				}
				projectFileMemberRegions.AbsoluteFileName = fileName;
				projectFileMemberRegions.RelativeFileName = backupFile;
				projectFileMemberRegions.FileCompare = BackupFileState.Insert;
				projectFileMemberRegions.BackupFileName = String.Empty;
				itemFileMemberRegions.Add(projectFileMemberRegions);
			}
		}

		/// <summary>
		/// Records a file being added to a project. Its disk content, if any, is backed up, and a
		/// Compare record is appended whose BackupFileName holds the given project path; all three
		/// paths are made relative to RootPath when it exists.
		/// </summary>
		private static void AddProjectFile(HistoryEntry itemFileMemberRegions, string fileName, string relativeFileName)
		{
			string shortName = Path.GetFileNameWithoutExtension(fileName);
			string directory = Path.GetDirectoryName(fileName);
			string backupFile = GetBackupFileName(directory, shortName);
			string content = String.Empty;
			if(File.Exists(fileName)) {
				FileUtilityService.GetContentFromFile(fileName, out content);
				FileUtilityService.SaveContentToFile(backupFile, content);
			}
			BackupFileRecord projectFileMemberRegions = new BackupFileRecord();
			string rootPath = FileUtilityService.RootPath;
			if(rootPath.Length > 0) {
				if(Directory.Exists(rootPath)) {
					fileName = FileUtilityService.AbsoluteToRelativePath(rootPath, fileName);
					if(backupFile.Length > 0) {
						backupFile = FileUtilityService.AbsoluteToRelativePath(rootPath, backupFile);
					}
					if(relativeFileName.Length > 0) {
						relativeFileName = FileUtilityService.AbsoluteToRelativePath(rootPath, relativeFileName);
					}
				}
			}
			projectFileMemberRegions.AbsoluteFileName = fileName;
			projectFileMemberRegions.RelativeFileName = backupFile;
			projectFileMemberRegions.FileCompare = BackupFileState.Compare;
			projectFileMemberRegions.BackupFileName = relativeFileName;
			itemFileMemberRegions.Add(projectFileMemberRegions);
		}

		/// <summary>
		/// Layout: an Int32 entry count and an Int32 CurrentPosition; then, per entry, an Int16
		/// operation and an Int32 record count; then, per record, RelativeFileName,
		/// AbsoluteFileName, an Int16 FileCompare and BackupFileName as length-prefixed strings.
		/// DeserializeHistoryFile reads the same order. Errors are reported, not thrown.
		/// </summary>
		private static void SerializeHistoryFile(string fileName, HistoryStack listOfHistory)
		{
			if(fileName != null) {
				BinaryWriter content = null;
				try {
					// OpenOrCreate does not truncate, so bytes left from a longer earlier write
					// stay at the end; the reader stops after the counted entries and never
					// reaches them.
					content = new BinaryWriter(new BufferedStream(File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)));
					int count = listOfHistory.Count;
					content.Write(count);
					content.Write(listOfHistory.CurrentPosition);
					for(int i = 0; i < count; i++) {
						HistoryEntry item = listOfHistory[i];
						int fileCount = item.Count;
						short operation = (short)item.Operation;
						content.Write(operation);
						content.Write(fileCount);
						for(int j = 0; j < fileCount; j++) {
							BackupFileRecord projectFileMemberRegions = item[j];
							content.Write(projectFileMemberRegions.RelativeFileName);
							content.Write(projectFileMemberRegions.AbsoluteFileName);
							short fileCompare = (short)projectFileMemberRegions.FileCompare;
							content.Write(fileCompare);
							content.Write(projectFileMemberRegions.BackupFileName);
						}
					}
				} catch(Exception ex) {
					IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledExceptionService.HandledExceptionHandler(ex);
				} finally {
					if(content != null) {
						content.Close();
						content = null;
					}
				}
			}
		}

		/// <summary>
		/// Returns null when fileName is null or the file cannot be opened or its header read. A
		/// failure later in the file returns the stack with the entries read so far, and with
		/// CurrentPosition as stored even if fewer entries arrived.
		/// </summary>
		private static HistoryStack DeserializeHistoryFile(string fileName)
		{
			HistoryStack listOfHistory = null;
			if(fileName != null) {
				BinaryReader content = null;
				try {
					content = new BinaryReader(new BufferedStream(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)));
					int countOfHistory = content.ReadInt32();
					listOfHistory = new HistoryStack(countOfHistory);
					listOfHistory.CurrentPosition = content.ReadInt32();
					for(int i = 0; i < countOfHistory; i++) {
						HistoryItemOperation operation = (HistoryItemOperation)content.ReadInt16();
						int countOfHistoryItem = content.ReadInt32();
						HistoryEntry projectFileMemberRegionsList = new HistoryEntry(countOfHistoryItem);
						projectFileMemberRegionsList.SetOperation(operation);
						for(int j = 0; j < countOfHistoryItem; j++) {
							BackupFileRecord projectFileMemberRegions = new BackupFileRecord();
							projectFileMemberRegions.RelativeFileName = content.ReadString();
							projectFileMemberRegions.AbsoluteFileName = content.ReadString();
							projectFileMemberRegions.FileCompare = (BackupFileState)content.ReadInt16();
							projectFileMemberRegions.BackupFileName = content.ReadString();
							projectFileMemberRegionsList.Add(projectFileMemberRegions);
						}
						listOfHistory.Add(projectFileMemberRegionsList);
					}
				} catch(Exception ex) {
					IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledExceptionService.HandledExceptionHandler(ex);
				} finally {
					if(content != null) {
						content.Close();
						content = null;
					}
				}
			}
			return listOfHistory;
		}
	}
}
