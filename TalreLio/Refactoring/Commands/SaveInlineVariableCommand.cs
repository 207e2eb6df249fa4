/*
 * Inlines a local variable: each recorded occurrence of the variable is overwritten with the text
 * of its initializer, either in the documents open in the IDE (Run) or in a SyntaxEditor preview
 * (RunForPreview). The constructor captures the variable, its occurrence regions grouped and
 * sorted per project file, the initializer text and whether the declaration gets a comment. Run
 * takes a backup first, replaces occurrences from last to first in each file, reparses it, and
 * optionally marks the declaration. A cancel always triggers the backup service's undo; any other
 * error triggers it only when an edit was recorded. Progress and results go to the output view.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using EnvDTE;

using ActiproSoftware.SyntaxEditor;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Utils;
using TalreLio.Core.Win32;

namespace TalreLio.Refactoring.Commands
{
    public sealed class SaveInlineVariableCommand : AbstractCommand
    {
        #region Fields

        /// <summary>
        /// The variable being inlined; its Region decides which occurrences are skipped and its
        /// declaration is the target of the optional comment.
        /// </summary>
        ILocalVariable localVariable = null;
        IRegion currentRegion = null;
        IProjectFile projectFile = null;
        bool commentVariableDeclaration = false;
        /// <summary>
        /// Occurrence regions per project file; Run walks every entry, while RunForPreview uses
        /// only the entry for the file it is given.
        /// </summary>
        ProjectFileSortedRegionsDictionary projectFileRegions = null;
        /// <summary>
        /// Text written over each occurrence, possibly wrapped in parentheses at replacement time.
        /// </summary>
        string localVariableInitExpressionString = string.Empty;
        FileUtilityService fileService;
        IAmbienceAddInService ambienceService;
        OutputViewService outputService;
        /// <summary>
        /// Per-occurrence messages gathered during replacement and flushed to the output view only
        /// after every file has been handled.
        /// </summary>
        StringCollection outputText = new StringCollection();
        /// <summary>
        /// Marker text handed to the helpers that add the declaration comment.
        /// </summary>
        const string BackupMessage = " INLINE VARIABLE BY CODEIT.ONCE";

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Resolves the shared services from the ServiceManager; the other constructor chains here
        /// so these exist before its own fields are set.
        /// </summary>
        public SaveInlineVariableCommand()
        {
            fileService = (FileUtilityService)ServiceManager.Services.GetService(typeof(FileUtilityService));
            ambienceService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            outputService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
        }

        /// <summary>
        /// Reads localVariable.Region and localVariable.Parent.ProjectFile straight away, so a null
        /// variable or parent throws here rather than later in Run.
        /// </summary>
        public SaveInlineVariableCommand(ProjectFileSortedRegionsDictionary projectFileIdentifierRegions, ILocalVariable localVariable, string localVariableInitExpressionString, bool commentVariableDeclaration) : this()
        {
            this.localVariable = localVariable;
            currentRegion = localVariable.Region;
            projectFile = localVariable.Parent.ProjectFile;
            this.commentVariableDeclaration = commentVariableDeclaration;
            if (localVariable.InitExpression != null)
            {
                IRegion initExpressionRegion = ((IScope)((IInitExpression)localVariable).InitExpression).Region;
            }
            this.localVariableInitExpressionString = localVariableInitExpressionString;
            projectFileRegions = projectFileIdentifierRegions;
        }

        #endregion Constructors

        #region SaveOperationCommand implementation

        /// <summary>
        /// Undo data is taken before any text is touched; the try below decides whether to roll
        /// back depending on which exception arrives.
        /// </summary>
        public override void Run()
        {
            outputService.Clear();
            outputService.AddRow("\n  ------ Inline variable operation started: ------\n\n");
            IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
            // Called outside the try, so if the backup fails the exception reaches the caller and
            // no replacement has been attempted.
            backupService.Backup(projectFile, projectFileRegions, HistoryItemOperation.InlineVariable);
            // Set by the replace and comment helpers through ref; it tells the generic error
            // handler whether there is anything to undo.
            bool undoBackup = false;
            try
            {
                if (projectFileRegions != null)
                {
                    if (projectFileRegions.Count > 0)
                    {
                        TextDocument textDocument = null;
                        FileUtilityService fileService = (FileUtilityService)ServiceManager.Services.GetService(typeof(FileUtilityService));
                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                        IUndoContextService contextService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
                        int projectFileRegionsCount = projectFileRegions.Count;
                        for (int i = 0; i < projectFileRegionsCount; i++)
                        {
                            // Each entry pairs one project file with its occurrence regions; files
                            // with a null or empty region collection are passed over.
                            ProjectFileSortedRegions projectFileRegion = projectFileRegions[i];
                            IProjectFile currentProjectFile = projectFileRegion.ProjectFile;
                            RegionCollection sortedRegions = projectFileRegion.SortedRegions;
                            if (sortedRegions != null)
                            {
                                if (sortedRegions.Count > 0)
                                {
                                    try
                                    {
                                        // Only a document that is already open is edited; when
                                        // none is found, no occurrences are replaced in that file,
                                        // though the comment step below still runs.
                                        textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(currentProjectFile);
                                        bool reopenDocument = false;
                                        if (textDocument != null)
                                        {
                                            ReplaceTextInAllLocalVariableRegions(currentProjectFile, textDocument, sortedRegions, ref undoBackup);
                                            if (reopenDocument)
                                            {
                                                if (!ambienceService.SaveAndCloseDocument(textDocument))
                                                {
                                                    try
                                                    {
                                                        contextService.AddFile(currentProjectFile);
                                                        IParseInformation tempInfo = parserService.ParseFile(currentProjectFile);
                                                    }
                                                    catch (ParserException ex)
                                                    {
                                                        IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                                        handledExceptionService.LogExceptionHandler(ex);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    // After editing, the file is registered with the
                                                    // undo context and reparsed; a ParserException is
                                                    // logged here rather than rethrown, so one
                                                    // unparsable file neither stops the loop nor reaches
                                                    // the outer rollback.
                                                    contextService.AddFile(currentProjectFile);
                                                    IParseInformation tempInfo = parserService.ParseFile(currentProjectFile);
                                                }
                                                catch (ParserException ex)
                                                {
                                                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                                    handledExceptionService.LogExceptionHandler(ex);
                                                }
                                            }
                                        }
                                        if (commentVariableDeclaration)
                                        {
                                            // Runs once per file with regions, receiving that file
                                            // and its document, which may be null when the file
                                            // was not open.
                                            SaveDocumentIDEHelper.InsertVariableComment(localVariable, currentProjectFile, textDocument, BackupMessage, ref undoBackup);
                                        }
                                    }
                                    finally
                                    {
                                        // In finally so the COM reference for this file's document
                                        // is released even when a replacement throws.
                                        MemoryUtil.ReleaseComObject(ref textDocument);
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only when every file succeeded; the collected per-occurrence lines are
                // written out before the success footer.
                outputService.FlushOutputText(outputText);
                outputService.AddRow("\n  ---------------------- Done ----------------------\n  Inline variable operation was done successfully.\n");
                outputService.ActivateOutputPanes(true);
            }
            catch (SaveCanceledException ex)
            {
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                messageService.ShowExclamation(ex.Message, TalreLio.Core.Constants.ApplicationName);
                outputService.AddRow(String.Format(System.Globalization.CultureInfo.CurrentCulture, "  warning: {0}\n", ex.Message));
                backupService.UndoAndPop(undoBackup);
                outputService.AddRow("\n  ---------------------- Done ----------------------\n  Inline variable operation failed\n");
                outputService.ActivateOutputPanes(false);
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
                outputService.AddRow(String.Format(System.Globalization.CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));
                // For any other failure the backup is undone only when a helper reported an edit,
                // so a failure before the first change leaves the backup stack as it was.
                if (undoBackup)
                    backupService.UndoAndPop(undoBackup);
                outputService.AddRow("\n  ---------------------- Done ----------------------\n  Inline variable operation failed\n");
                outputService.ActivateOutputPanes(false);
            }
        }

        /// <summary>
        /// Applies the same replacement to the preview editor's document and keeps regionList in
        /// step so the preview's region coordinates stay aligned with the changed text; all
        /// exceptions are logged and swallowed.
        /// </summary>
        public void RunForPreview(SyntaxEditor editor, IProjectFile projectFile, RegionListDictionary regionList)
        {
            try
            {
                RegionCollection projectFileRegion = null;
                if (projectFileRegions != null)
                {
                    if (projectFileRegions.Count > 0)
                    {
                        int projectFileRegionsCount = projectFileRegions.Count;
                        for (int i = 0; i < projectFileRegionsCount; i++)
                        {
                            ProjectFileSortedRegions projectFileIdentifierRegion = projectFileRegions[i];
                            // Matches by reference equality; the first matching entry wins and the
                            // search stops.
                            if (projectFile == projectFileIdentifierRegion.ProjectFile)
                            {
                                projectFileRegion = projectFileIdentifierRegion.SortedRegions;
                                break;
                            }
                        }
                    }
                }
                if (projectFileRegion != null)
                {
                    if (projectFileRegion.Count > 0)
                    {
                        // Walking from the last region back means a replacement that changes line
                        // length only moves text after it, so regions still to be handled keep
                        // valid coordinates.
                        for (int i = projectFileRegion.Count - 1; i >= 0; i--)
                        {
                            IRegion region = projectFileRegion[i];
                            if (!localVariable.Region.IsInsideRegion(region))
                            {
                                string initExprText = localVariableInitExpressionString;
                                // An initializer containing a space is parenthesized, e.g. "a + b"
                                // becomes "(a + b)", so it keeps its grouping when dropped into a
                                // larger expression; unlike Run, the preview has no Visual Basic
                                // rule.
                                if (initExprText.IndexOf(" ") >= 0)
                                {
                                    initExprText = string.Concat("(", initExprText, ")");
                                }
                                if (region != null)
                                {
                                    SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(editor.Document, initExprText, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn);
                                    // Shifts later entries of regionList by the length difference
                                    // of this insertion, using index i to know which region was
                                    // just replaced.
                                    SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(initExprText, region, i, regionList);
                                }
                            }
                        }
                    }
                }
                if (commentVariableDeclaration)
                {
                    bool undoBackup = false;
                    SaveDocumentSyntaxEditorHelper.InsertLocalVariableDeclaration(localVariable, projectFile, editor, BackupMessage, ref undoBackup);
                    // When the helper reports it added text, the first region moves down a line,
                    // collapses to zero width, and all regions are shifted by one line; otherwise
                    // the first region only moves one column right.
                    if (undoBackup)
                    {
                        regionList[0].StartLine++;
                        regionList[0].EndLine++;
                        regionList[0].EndColumn = regionList[0].StartColumn;
                        SaveDocumentSyntaxEditorHelper.ShiftRegionLines(1, 0, regionList);
                    }
                    else
                    {
                        regionList[0].StartColumn++;
                        regionList[0].EndColumn++;
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
        }
        #endregion SaveOperationCommand implementation

        #region Methods

        /// <summary>
        /// Overwrites every occurrence in one open document, last to first, logging each
        /// replacement both to outputText and as a task-list row before editing.
        /// </summary>
        void ReplaceTextInAllLocalVariableRegions(IProjectFile projectFile, TextDocument textDocument, RegionCollection identifierRegions, ref bool undoBackup)
        {
            for (int i = identifierRegions.Count - 1; i >= 0; i--)
            {
                IRegion region = identifierRegions[i];
                // Regions for which the variable's own region reports IsInsideRegion are skipped,
                // so that occurrence is left as written.
                if (!localVariable.Region.IsInsideRegion(region))
                {
                    string initExprText = localVariableInitExpressionString;
                    if (initExprText.IndexOf(" ") >= 0)
                    {
                        initExprText = string.Concat("(", initExprText, ")");
                    }
                    else if (ProjectLanguage.VisualBasic == this.projectFile.Project.Language)
                    {
                        bool isWrapped = initExprText.IndexOf("(") == 0 && initExprText.IndexOf(")") == initExprText.Length - 1;
                        if (!isWrapped) if (initExprText.IndexOf("(") >= 0) if (initExprText.IndexOf(")") >= 0) initExprText = string.Concat("(", initExprText, ")");
                    }
                    if (region != null)
                    {
                        // The message holds the line and column before the edit, and the
                        // outputText entry is built from the same values.
                        string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, "  Replaced identifier in file '{0}' at line {1}, col {2} ...", projectFile.FullName, region.StartLine.ToString(), region.StartColumn.ToString());
                        outputText.Add(OutputViewService.PrepareOutputText("  Replaced identifier ...\n", projectFile.FullName, region.StartLine, region.StartColumn));
                        outputService.AddRowWithForceTaskList(message, projectFile.FullName, region.StartLine);
                        // The helper sets undoBackup through ref, which is what lets Run decide
                        // whether a rollback is needed.
                        SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, initExprText, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref undoBackup);
                    }
                }
            }
        }

        #endregion Methods

        #region IDisposable Members

        /// <summary>
        /// Only when disposing is true does this call the base class and drop its references,
        /// including the collected output lines.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                localVariable = null;
                currentRegion = null;
                projectFile = null;
                ambienceService = null;
                fileService = null;
                outputService = null;
                projectFileRegions = null;
                outputText = null;
            }
        }

        #endregion IDisposable Members
    }
}
