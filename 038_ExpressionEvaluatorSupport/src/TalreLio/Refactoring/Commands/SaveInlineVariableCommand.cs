/*
 * Inlines a local variable by writing its initializer expression over every recorded use of its
 * identifier, either in the IDE's open text documents (Run) or in a SyntaxEditor preview
 * (RunForPreview). Both paths take the per-file sorted identifier regions given to the constructor
 * and walk each file's regions from last to first. Before writing, they wrap the expression in
 * parentheses where needed. Run first backs up the affected files, tracks whether an undo context
 * has begun, reparses each edited file and reports progress to the output view, and on failure
 * rolls back through the backup service. Optionally a marker comment is also written at the
 * variable's declaration.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Utils;
using ActiproSoftware.SyntaxEditor;
using TalreLio.Core.Win32;

namespace TalreLio.Refactoring.Commands
{
    public sealed class SaveInlineVariableCommand : AbstractCommand
    {
        /// <summary>
        /// Marker text handed to the declaration helpers in both Run and RunForPreview when
        /// commentVariableDeclaration is set.
        /// </summary>
        private const string outputRowText = " INLINE VARIABLE BY CODEIT.ONCE";
        
        private ILocalVariable localVariable = null;
        private IRegion variableRegion = null;
        private IProjectFile variableProjectFile = null;
        /// <summary>
        /// Initializer text substituted for each identifier; it must be non-null, because both
        /// replacement loops call IndexOf on it without a check.
        /// </summary>
        private string localVariableInitExpressionString = string.Empty;
        private bool commentVariableDeclaration = false;
        /// <summary>
        /// Identifier regions grouped by project file; within each group they are expected in
        /// ascending order, so the reverse walks edit later text first.
        /// </summary>
        private ProjectFileSortedRegionsDictionary projectFileIdentifierRegions = null;
        /// <summary>
        /// Starts empty and is passed to FlushOutputText at the end of a successful Run.
        /// </summary>
        private StringCollection keysToIgnore = new StringCollection();
        private FileUtilityService fileUtilityService = null;
        private IAmbienceAddInService ambienceAddInService = null;
        private OutputViewService outputViewService = null;
        
        public SaveInlineVariableCommand()
        {
            // Services are resolved once here; the parameterized constructor chains to this one,
            // so they are set before any other field is assigned.
            fileUtilityService = (FileUtilityService) ServiceManager.Services.GetService(typeof(FileUtilityService));
            ambienceAddInService = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            outputViewService = (OutputViewService) ServiceManager.Services.GetService(typeof(OutputViewService));
        }
        
        /// <summary>
        /// Creates a new instance OF the <see cref="SaveInlineVariableCommand"/>
        ///  class.
        /// </summary>
        /// <param name="projectFileIdentifierRegions">The regions of the variable's identifiers, sorted per project file.</param>
        /// <param name="localVariable">The local variable what you want to inline.</param>
        /// <param name="localVariableInitExpressionString">The expression of the local variable</param>
        /// <param name="commentVariableDeclaration">Comment out the inline variable declaration?</param>
        public SaveInlineVariableCommand(ProjectFileSortedRegionsDictionary projectFileIdentifierRegions, 
                        ILocalVariable localVariable, string localVariableInitExpressionString, bool commentVariableDeclaration) : this()
        {
            this.localVariable = localVariable;
            // Region and owning project file are read at construction, so localVariable and its
            // Parent must be non-null here or a NullReferenceException is thrown.
            variableRegion = localVariable.Region;
            variableProjectFile = localVariable.Parent.ProjectFile;
            this.commentVariableDeclaration = commentVariableDeclaration;
            this.localVariableInitExpressionString = localVariableInitExpressionString;
            this.projectFileIdentifierRegions = projectFileIdentifierRegions;
        }

        /// <summary>
        /// Do the inline process.
        /// </summary>
        public override void Run()
        {
            // Output is cleared first so the pane only shows rows from this run.
            outputViewService.Clear();
            outputViewService.AddRow("\n  ------ Inline variable operation started: ------\n\n");

            // The backup is taken before any text is touched, so UndoAndPop in either catch block
            // can restore the files to this state.
            var memberBackupService = (IBackupService) ServiceManager.Services.GetService(typeof(IBackupService));
            memberBackupService.Backup(variableProjectFile, projectFileIdentifierRegions, HistoryItemOperation.Replace);

            // Passed by reference into the edit helpers, which can set it once an undo context is
            // open; the catch blocks use it to decide on rolling back.
            bool undoStarted = false;
            try
            {
                if (projectFileIdentifierRegions != null)
                {
                    if (projectFileIdentifierRegions.Count > 0)
                    {
                        TextDocument textDocument = null;

                        var ide = (FileUtilityService) ServiceManager.Services.GetService(typeof(FileUtilityService));
                        var parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
                        var undoContextService = (IUndoContextService) ServiceManager.Services.GetService(typeof(IUndoContextService));
                
                        // j caches the file count once; i walks the files in dictionary order.
                        for (int j = projectFileIdentifierRegions.Count, i = 0; i < j; i++)
                        {
                            ProjectFileSortedRegions plist = projectFileIdentifierRegions[i];
                            IProjectFile projectFile = plist.ProjectFile;
                            RegionCollection regionList = plist.SortedRegions;
                            
                            if (regionList != null)
                            {
                                if (regionList.Count > 0)
                                {
                                    try
                                    {
                                        // Only the document already open in the IDE is edited;
                                        // when none is returned, no identifiers are replaced for
                                        // this file.
                                        textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
                                        bool isDocumentOpen = false;
                                        if (textDocument != null)
                                        {
                                            CommentIdentifiers(projectFile, textDocument, regionList, ref undoStarted);
                                            if (isDocumentOpen)
                                            {
                                                bool isSaveInProgress = ambienceAddInService.SaveAndCloseDocument(textDocument);
                                                if (!isSaveInProgress)
                                                {
                                                    try
                                                    {
                                                        undoContextService.AddFile(projectFile);
                                                        
                                                        IParseInformation parseInformation = parserService.ParseFile(projectFile);
                                                    }
                                                    catch (ParserException pe) 
                                                    {
                                                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(pe);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // After editing, the file is registered with the
                                                // undo context and reparsed so later lookups see the
                                                // inlined text; a ParserException is logged and the
                                                // loop continues with the next file.
                                                try
                                                {
                                                    undoContextService.AddFile(projectFile);
                                                    
                                                    IParseInformation parseInformation = parserService.ParseFile(projectFile);
                                                }
                                                catch (ParserException pe) 
                                                {
                                                    ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(pe);
                                                }
                                            }
                                                
                                        }
                                        
                                        // This runs inside the loop, so the helper is called once
                                        // for every project file that has at least one region,
                                        // after that file's identifiers are handled.
                                        if (commentVariableDeclaration)
                                        {
                                            SaveDocumentIDEHelper.InsertVariableComment(localVariable, projectFile, textDocument, outputRowText, ref undoStarted);
                                        }
                                    }
                                    finally
                                    {
                                        // The finally block releases the COM reference to the text
                                        // document even when a replacement or parse throws.
                                        MemoryUtil.ReleaseComObject<TextDocument>(ref textDocument);
                                    }
                                }
                            }
                        }
                    }
                }
                
                outputViewService.FlushOutputText(keysToIgnore);
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n" 
                                    + "  Inline variable operation was done successfully.\n");
                outputViewService.ActivateOutputPanes(true);
            }
            catch (SaveCanceledException scex)
            {
                ((IMessageService)ServiceManager.Services.GetService(typeof(IMessageService))).ShowExclamation(scex.Message, 
                            Constants.ApplicationName);
                outputViewService.AddRow(string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "  warning: {0}\n", scex.Message));
                memberBackupService.UndoAndPop(undoStarted);
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n" 
                                    + "  Inline variable operation failed\n");
                outputViewService.ActivateOutputPanes(false);
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
                outputViewService.AddRow(string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "  error: {0}\n", ex.Message));
                // For any other error, rollback is attempted only when an edit has already opened
                // an undo context.
                if (undoStarted)
                {
                    memberBackupService.UndoAndPop(undoStarted);
                }
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n" 
                                    + "  Inline variable operation failed\n");
                outputViewService.ActivateOutputPanes(false);
            }
        }

        /// <summary>
        /// Do the inline process.
        /// </summary>
        /// <param name="editor">The editor that shows the preview.</param>
        /// <param name="projectFile">The project file shown in the editor.</param>
        /// <param name="regionList">The regions to adjust while the text changes.</param>
        public void RunForPreview(SyntaxEditor editor, IProjectFile projectFile, RegionListDictionary regionList)
        {
            try
            {
                RegionCollection sortedRegions = null;
                if (projectFileIdentifierRegions != null)
                {
                    if (projectFileIdentifierRegions.Count > 0)
                    {
                        // Linear search: only the first group whose ProjectFile equals the
                        // previewed file is used, and the other files are ignored in the preview.
                        for (int j = projectFileIdentifierRegions.Count, i = 0; i < j; i++)
                        {
                            ProjectFileSortedRegions list = projectFileIdentifierRegions[i];
                            if (projectFile.Equals(list.ProjectFile))
                            {
                                sortedRegions = list.SortedRegions;
                                break;
                            }
                        }
                    }
                }
                
                if (sortedRegions != null)
                {
                    if (sortedRegions.Count > 0)
                    {
                        // Regions are replaced from last to first so that changing the length of a
                        // later identifier does not move the coordinates of earlier ones still
                        // waiting to be replaced.
                        for (int i = sortedRegions.Count - 1; i >= 0; i--)
                        {
                            IRegion region = sortedRegions[i];
                            // Regions that the variable's own region reports through
                            // IsInsideRegion are skipped, so the declaration itself is not
                            // overwritten.
                            if (!(localVariable.Region.IsInsideRegion(region)))
                            {
                                string expression = localVariableInitExpressionString;
                                // Any space triggers parentheses, e.g. "a + b" becomes "(a + b)",
                                // so in "x * v" the result is "x * (a + b)" rather than "x * a +
                                // b".
                                if (expression.IndexOf(" ") >= 0)
                                {
                                    expression = string.Concat("(", expression, ")");
                                }
                                
                                if (region != null)
                                {
                                    SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(editor, expression, 
                                                region.StartLine, region.StartColumn, 
                                                region.EndLine, region.EndColumn);
                                    // After each replacement the preview's regionList is adjusted
                                    // for the length difference between the expression and the
                                    // replaced identifier, with i telling the helper which region
                                    // changed.
                                    SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(expression, region, i, regionList);
                                }
                            }
                        }
                    }
                }
                
                if (commentVariableDeclaration)
                {
                    bool isMemberExcluded = false;
                    SaveDocumentSyntaxEditorHelper.WriteVariableDeclaration(localVariable, projectFile, editor, outputRowText, ref isMemberExcluded);
                    // When the helper reports the member as excluded, the first region moves down
                    // one line and is collapsed to zero width by setting its end column to its
                    // start column, and ShiftRegionLines is applied to regionList with 1 and 0.
                    if (isMemberExcluded)
                    {
                        IRegion region = regionList[0];
                        
                        region.StartLine = region.StartLine + 1;
                        region.EndLine = region.EndLine + 1;
                        
                        regionList[0].EndColumn = regionList[0].StartColumn;
                        
                        SaveDocumentSyntaxEditorHelper.ShiftRegionLines(1, 0, regionList);
                    }
                    else
                    {
                        IRegion region = regionList[0];

                        // Otherwise the first region only moves one column to the right, e.g.
                        // columns 5–9 become 6–10.
                        region.StartColumn = region.StartColumn + 1;
                        region.EndColumn = region.EndColumn + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Writes the expression over each identifier region of one open document, logging one
        /// task-list row per replacement with the file name, line and column.
        /// </summary>
        private void CommentIdentifiers(IProjectFile projectFile, TextDocument textDocument, RegionCollection regionList, 
                                        ref bool undoStarted)
        {
            for (int i = regionList.Count - 1; i >= 0; i--)
            {
                IRegion region = regionList[i];
                if (!(localVariable.Region.IsInsideRegion(region)))
                {
                    string expression = localVariableInitExpressionString;
                    // The same space rule as the preview applies; in addition, for Visual Basic
                    // projects an expression with both "(" and ")" that does not already start
                    // with "(" and end with ")" is wrapped as well.
                    if (expression.IndexOf(" ") >= 0)
                    {
                        expression = string.Concat("(", expression, ")");
                    }
                    else if (variableProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
                    {
                        // Example: "Foo(1)" has its first "(" at index 3, so it counts as not
                        // wrapped and becomes "(Foo(1))"; "(x)" starts and ends with a parenthesis
                        // and is left as it is.
                        bool isWrapped = (expression.IndexOf("(") == 0)
                            && (expression.IndexOf(")") == expression.Length - 1);
                        if (!isWrapped && expression.IndexOf("(") >= 0)
                        {
                            if (expression.IndexOf(")") >= 0)
                            {
                                expression = string.Concat("(", expression, ")");
                            }
                        }
                    }
                    
                    if (region != null)
                    {
                        outputViewService.AddRowWithForceTaskList(string.Format(System.Threading.Thread.CurrentThread.CurrentCulture, "  Replaced identifier in file '{0}' at line {1}, col {2} ...", 
                                                                                projectFile.FullName, (region.StartLine).ToString(System.Threading.Thread.CurrentThread.CurrentCulture), 
                                                                                (region.StartColumn).ToString(System.Threading.Thread.CurrentThread.CurrentCulture)),
                                                        projectFile.FullName, region.StartLine);
                        int index = keysToIgnore.IndexOf(OutputViewService.PrepareOutputText("  Replaced identifier ...\n", 
                                                projectFile.FullName, region.StartLine, region.StartColumn));
                        // Each replacement passes undoStarted by reference, so the first edit can
                        // open the undo context that Run later rolls back on error.
                        SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, expression, 
                                                    region.StartLine, region.StartColumn, 
                                                    region.EndLine, region.EndColumn, ref undoStarted);
                    }
                }
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="SaveInlineVariableCommand"/>.
        /// </summary>
        /// <param name="disposing">Indicates whether the Dispose was called intentionally by a user.</param>
        protected override void Dispose(bool disposing)
        {
            // References are dropped, and the base class disposed, only on explicit disposal; a
            // finalizer-driven call with false does nothing here.
            if (disposing)
            {
                base.Dispose(disposing);

                localVariable = null;
                variableRegion = null;
                variableProjectFile = null;
                ambienceAddInService = null;
                fileUtilityService = null;
                outputViewService = null;
                projectFileIdentifierRegions = null;
                keysToIgnore = null;
            }
        }
    }
}
