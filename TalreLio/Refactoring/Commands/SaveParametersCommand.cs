/*
 * Applies a parameter-signature refactoring across the declaration and call regions recorded for
 * each project file: adding a parameter, promoting a local variable to a parameter, removing
 * parameters or reordering them. Matching preview routines apply the same edits to a syntax editor
 * buffer instead. Each constructor fixes the operation and its inputs. Run backs up the affected
 * files, walks each project file's region collections, and dispatches to the routine that edits
 * the opened IDE text document; it then registers the file with the undo context and reparses it.
 * On a canceled save or any other exception, the backup is undone and the output pane reports
 * failure.
 */
using System;
using System.Globalization;
using ActiproSoftware.SyntaxEditor;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Utils;
using TalreLio.Core.Commands;
using TalreLio.Core.Win32;

namespace TalreLio.Refactoring.Commands
{
    /// <summary>
    /// One instance carries one operation's inputs, and which fields are filled depends on the
    /// constructor used. The run and preview routines read those fields directly, so calling a
    /// routine for a different operation than the constructor set up reads fields left at their
    /// defaults; AddParameterRun, for example, dereferences newParameter, which only the add
    /// constructor sets.
    /// </summary>
    public sealed class SaveParametersCommand : AbstractCommand
    {
        /// <summary>
        /// Marker text handed to the helpers when the promoted variable's declaration is commented
        /// out rather than deleted.
        /// </summary>
        private const string promoteToParameterString = " PROMOTE TO PARAMETER BY CODEIT.ONCE";        
        
        /// <summary>
        /// Parameter being added, set only by the add constructor; its Parent is cast to IMethod
        /// wherever the target method is needed.
        /// </summary>
        private IParameter newParameter;
        /// <summary>
        /// Target position of the added parameter. Negative values select the first position in
        /// GetMemberRegionInfo and GetArgumentStr. Values at or past the last argument index append
        /// after the last argument, padding with separators when the gap is larger than one.
        /// </summary>
        private int newParameterIndex;
        /// <summary>
        /// Read with two meanings. For reordering, entry j is the index of the region whose
        /// original text replaces region j. For removal, each entry is the index of a region to
        /// delete.
        /// </summary>
        private int[] parametersNewIndex;
        /// <summary>
        /// For promotion, makes GetMemberRegionForInsertion anchor on the last existing parameter.
        /// It is also passed on to the helpers that write the parameter declaration.
        /// </summary>
        private bool isOptional;
        private ILocalVariable localVariable;
        /// <summary>
        /// Region of the promoted variable, captured by the promote constructor. Each region
        /// collection's first region is compared against it to decide when the declaration is
        /// edited.
        /// </summary>
        private IRegion localVariableRegion;
        /// <summary>
        /// Project file that holds the promoted variable, or the added parameter's method. It
        /// decides which file gets the declaration edit, and UpdateUsingDirective reads the
        /// project's case sensitivity from it.
        /// </summary>
        private IProjectFile localVariableProjectFile;
        /// <summary>
        /// Argument text inserted at call regions when adding a parameter; GetArgumentStr adds
        /// separators or parentheses around it.
        /// </summary>
        private string newParameterDefaultValue = string.Empty;
        /// <summary>
        /// Initializer text of the promoted variable. It becomes the argument inserted at each call
        /// region and is also passed to the declaration helpers.
        /// </summary>
        private string localVariableInitExpressionString = string.Empty;
        /// <summary>
        /// When true, promotion comments the variable declaration out with the marker text; when
        /// false, it deletes the declaration, plus its line if that line is left blank.
        /// </summary>
        private bool commentVariableDeclaration = false;
        /// <summary>
        /// Entries logged by the run routines as they edit. Run writes them to the output pane in
        /// one FlushOutputText call after every file is processed, and Dispose empties the
        /// collection.
        /// </summary>
        private OutputViewItemCollection outputViewItems = new OutputViewItemCollection();
        /// <summary>
        /// Selects the branch in every switch in Run. The constructors set it, and Dispose resets
        /// it to Unknown.
        /// </summary>
        private HistoryItemOperation historyOperation;
        private FileUtilityService fileUtilityService;
        private OutputViewService outputViewPane;
        /// <summary>
        /// For each project file, the region collections to edit. A collection for which GetMember
        /// yields an IMethod is edited as a method declaration; any other collection is edited as
        /// an argument list.
        /// </summary>
        private ProjectFileMemberRegionsListDictionary projectFileMemberRegions;
        private IAmbienceAddInService ambienceAddin; 
        
        /// <summary>
        /// Resolves the shared services from the service manager. Every other constructor chains
        /// here, so Run and the preview routines can rely on these three fields.
        /// </summary>
        public SaveParametersCommand()
        {
            fileUtilityService = (FileUtilityService)ServiceManager.Services.GetService(typeof(FileUtilityService));
            ambienceAddin = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            outputViewPane = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
        }

        /// <summary>
        /// Sets up a promote operation. The variable's Parent supplies the project file holding the
        /// declaration, so a variable without a parent member fails here.
        /// </summary>
        public SaveParametersCommand(ProjectFileMemberRegionsListDictionary projectFileMemberRegions,
            ILocalVariable localVariable,
            string localVariableInitExpressionString,
            bool isOptional,
            bool commentVariableDeclaration) : this()
        {
            this.localVariable = localVariable;
            this.localVariableRegion = localVariable.Region;
            this.localVariableProjectFile = localVariable.Parent.ProjectFile;
            this.commentVariableDeclaration = commentVariableDeclaration;
            this.isOptional = isOptional;
            
            this.localVariableInitExpressionString = localVariableInitExpressionString;
            this.projectFileMemberRegions = projectFileMemberRegions;
            this.historyOperation = HistoryItemOperation.PromoteLocalVariableToParameter;
        }

        /// <summary>
        /// Sets up an operation driven by an index array, read by the removal and reordering
        /// routines as described on parametersNewIndex; operation picks which routine Run calls.
        /// </summary>
        public SaveParametersCommand(
            ProjectFileMemberRegionsListDictionary projectFileMemberRegions,
            int[] newIndexes,
            HistoryItemOperation operation)
            : this()
        {
            this.parametersNewIndex = newIndexes;
            this.projectFileMemberRegions = projectFileMemberRegions;
            this.historyOperation = operation;
        }

        /// <summary>
        /// Sets up an add operation. The parameter's Parent must be an IMethod or the cast throws.
        /// Its project file goes into localVariableProjectFile so that UpdateUsingDirective works
        /// the same for add and promote.
        /// </summary>
        public SaveParametersCommand(
            ProjectFileMemberRegionsListDictionary projectFileMemberRegions,
            IParameter newParameter,
            string newParameterDefaultValue,
            int newParameterIndex,
            HistoryItemOperation operation)
            : this()
        {
            this.newParameter = newParameter;
            this.newParameterDefaultValue = newParameterDefaultValue;
            this.newParameterIndex = newParameterIndex;
            IMethod method = (IMethod)(this.newParameter).Parent;
            this.localVariableProjectFile = method.ProjectFile;
            this.projectFileMemberRegions = projectFileMemberRegions;
            this.historyOperation = operation;
        }

        /// <summary>
        /// Order of work: header line, backup, per-file edits with undo registration and reparse,
        /// flush of collected output entries, then a summary line. If anything escapes the per-file
        /// parser handling, the backup is restored.
        /// </summary>
        public override void Run()
        {
            // Clearing first leaves only this run's messages in the pane.
            outputViewPane.Clear();
            switch (historyOperation)
            {
                case HistoryItemOperation.AddParameter:
                    outputViewPane.AddRow("\n  ------ Add parameter operation started: ------\n\n");
                    break;

                case HistoryItemOperation.PromoteLocalVariableToParameter:
                    outputViewPane.AddRow("\n  ------ Promote local variable to parameter operation started: ------\n\n");
                    break;

                case HistoryItemOperation.RemoveParameters:
                    outputViewPane.AddRow("\n  ------ Remove parameters operation started: ------\n\n");
                    break;

                case HistoryItemOperation.ReorderParameters:
                    outputViewPane.AddRow("\n  ------ Reorder parameters operation started: ------\n\n");
                    break;
            }
            IUndoContextService undo = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
            IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
            // The backup is taken before any edit so that both catch blocks can restore the files
            // through UndoAndPop.
            backupService.Backup(projectFileMemberRegions, historyOperation);

            // Passed by reference into the per-operation routine as its saveDocument flag.
            // Whatever the editing helpers set there is the value UndoAndPop receives if the run
            // fails.
            bool popped = false;
            
            try
            {
                if (projectFileMemberRegions != null)
                {
                    if (projectFileMemberRegions.Count > 0)
                    {
                        int count = projectFileMemberRegions.Count;

                        // Project files are handled in list order, each with its own document
                        // handle, which is released before the next file.
                        for (int i = 0; i < count; i++)
                        {
                            ProjectFileMemberRegions projectFileRegion = projectFileMemberRegions[i];
                            IProjectFile projectFile = projectFileRegion.ProjectFile;
                            MemberRegionCollection memberRegions = projectFileRegion.MemberRegions;

                            if (memberRegions != null)
                            {
                                if (memberRegions.Count > 0)
                                {
                                    bool saveDocument = false;
                                    // The parser service is fetched per file. It is used after the
                                    // edits, to reparse the file so later work sees the changed
                                    // code.
                                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                                    TextDocument document = null;

                                    try
                                    {
                                        // Only files with an opened text document are edited. When
                                        // this returns null, the file is still added to the undo
                                        // context and reparsed, but its text is left alone.
                                        document = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
                                        if (document != null)
                                        {
                                            // Each routine edits only this document, using this
                                            // file's region collections; one operation applies to
                                            // every file in the run.
                                            switch (historyOperation)
                                            {
                                                case HistoryItemOperation.AddParameter:
                                                    AddParameterRun(projectFile, document, memberRegions, ref popped);
                                                    break;

                                                case HistoryItemOperation.PromoteLocalVariableToParameter:
                                                    PromoteLocalVariableToParameterRun(projectFile, document, memberRegions, ref popped);
                                                    break;

                                                case HistoryItemOperation.RemoveParameters:
                                                    RemoveParametersRun(projectFile, document, memberRegions, ref popped);
                                                    break;

                                                case HistoryItemOperation.ReorderParameters:
                                                    ReorderParametersRun(projectFile, document, memberRegions, ref popped);
                                                    break;
                                            }

                                            if (saveDocument)
                                            {
                                                if (!ambienceAddin.SaveAndCloseDocument(document))
                                                {
                                                    undo.AddFile(projectFile);
                                                    IParseInformation parseInformation = parserService.ParseFile(projectFile);
                                                }
                                            }
                                            else
                                            {
                                                // After editing, the file joins the undo context and
                                                // is reparsed so its parse information reflects the
                                                // new text.
                                                undo.AddFile(projectFile);
                                                IParseInformation parseInformation = parserService.ParseFile(projectFile);
                                            }
                                        }
                                        else
                                        {
                                            // Same registration and reparse as for an edited file,
                                            // so every listed file with regions ends up in the
                                            // undo context.
                                            undo.AddFile(projectFile);
                                            IParseInformation parseInformation = parserService.ParseFile(projectFile);
                                        }
                                    }
                                    catch (ParserException parserException)
                                    {
                                        // A parser failure is logged and ends work on this file
                                        // only; the loop goes on with the next project file, and
                                        // the run can still report success.
                                        IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                        handledException.LogExceptionHandler(parserException);
                                    }
                                    finally
                                    {
                                        // The document is a COM object and is released whether the
                                        // edit succeeded or threw, including when a parser
                                        // exception was caught.
                                        MemoryUtil.ReleaseComObject(ref document);
                                    }
                                }
                            }
                        }
                    }
                }

                // Output entries from all files are written only once every file has been edited.
                // A failure part way through jumps to a catch block, so none of them are shown.
                outputViewPane.FlushOutputText(outputViewItems);
                switch (historyOperation)
                {
                    case HistoryItemOperation.AddParameter:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Add parameter operation was done successfully.\n");
                        break;

                    case HistoryItemOperation.PromoteLocalVariableToParameter:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Promote local variable to parameter operation was done successfully.\n");
                        break;

                    case HistoryItemOperation.RemoveParameters:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Remove parameters operation was done successfully.\n");
                        break;

                    case HistoryItemOperation.ReorderParameters:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Reorder parameters operation was done successfully.\n");
                        break;
                }

                // Success activates the panes with true; both failure paths pass false.
                outputViewPane.ActivateOutputPanes(true);
            }
            catch (SaveCanceledException ex)
            {
                // A save canceled while editing is shown in a dialog titled after the operation,
                // logged to the pane as a warning, and followed by restoring the backup.
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                string title = string.Empty;
                switch (historyOperation)
                {
                    case HistoryItemOperation.AddParameter:
                        title = "Add Parameter";
                        break;

                    case HistoryItemOperation.PromoteLocalVariableToParameter:
                        title = "Promote Local Variable To Parameter";
                        break;

                    case HistoryItemOperation.RemoveParameters:
                        title = "Remove Parameters";
                        break;

                    case HistoryItemOperation.ReorderParameters:
                        title = "Reorder Parameters";
                        break;
                }
                messageService.ShowExclamation(ex.Message, title);
                outputViewPane.AddRow(string.Format(CultureInfo.InstalledUICulture,
                    "  warning: {0}\n",
                    ex.Message));
                // Restores the files from the backup taken at the start, using the flag the
                // editing routines left in popped.
                backupService.UndoAndPop(popped);
                switch (historyOperation)
                {
                    case HistoryItemOperation.AddParameter:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Add parameter operation failed\n");
                        break;

                    case HistoryItemOperation.PromoteLocalVariableToParameter:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Promote local variable to parameter operation failed\n");
                        break;

                    case HistoryItemOperation.RemoveParameters:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Remove parameters operation failed\n");
                        break;

                    case HistoryItemOperation.ReorderParameters:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Reorder parameters operation failed\n");
                        break;
                }
                outputViewPane.ActivateOutputPanes(false);
            }
            catch (Exception ex)
            {
                // Any other exception is logged through the handled-exception service and written
                // to the pane as an error, with no dialog; the backup is then restored the same
                // way.
                IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledException.LogExceptionHandler(ex);
                outputViewPane.AddRow(string.Format(CultureInfo.InstalledUICulture,
                    "  error: {0}\n",
                    ex.Message));
                
                backupService.UndoAndPop(popped);
                switch (historyOperation)
                {
                    case HistoryItemOperation.AddParameter:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Add parameter operation failed\n");
                        break;

                    case HistoryItemOperation.PromoteLocalVariableToParameter:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Promote local variable to parameter operation failed\n");
                        break;

                    case HistoryItemOperation.RemoveParameters:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Remove parameters operation failed\n");
                        break;

                    case HistoryItemOperation.ReorderParameters:
                        outputViewPane.AddRow("\n  ---------------------- Done ----------------------\n  Reorder parameters operation failed\n");
                        break;
                }
                outputViewPane.ActivateOutputPanes(false);
            }
        }

        /// <summary>
        /// Edits one opened document for the add operation. For each region collection, from last
        /// to first, it either inserts the parameter into a method declaration or inserts argument
        /// text into a call. Last, it adds a using directive when the parameter's type namespace is
        /// not yet imported in the file.
        /// </summary>
        private void AddParameterRun(IProjectFile projectFile,
            TextDocument document,
            MemberRegionCollection projectFileRegions,
            ref bool saveDocument)
        {
            IMethod method = (IMethod)(this.newParameter).Parent;
            bool sameProjectFile = projectFile.Equals(localVariableProjectFile);

            TextPoint documentStartPoint = null;

            try
            {
                // The document start point is the base from which an EditPoint is created for each
                // call insertion; the finally block releases it.
                documentStartPoint = document.StartPoint;

                int count = projectFileRegions.Count;
                // Going from the last collection to the first means, for collections stored in
                // document order, that edits to later text do not move the positions of
                // collections still to be processed.
                for (int i = count - 1; i >= 0; i--)
                {
                    RegionCollection memberRegions = projectFileRegions[i];
                    IMethod member = projectFileRegions.GetMember(memberRegions) as IMethod;
                    if (memberRegions != null)
                    {
                        if (memberRegions.Count > 0)
                        {
                            IRegion memberRegion = null;
                            int line = -1;
                            int column = -1;

                            // Chooses the region and the line and column for this collection from
                            // newParameterIndex; see GetMemberRegionInfo for how out-of-range
                            // indexes are handled.
                            GetMemberRegionInfo(memberRegions, ref memberRegion, ref line, ref column);
                            // The argument text is computed before the branch, but only the call
                            // path below uses it.
                            string argumentStr = GetArgumentStr(memberRegion, memberRegions);

                            if (member != null)
                            {
                                // Declaration path: the helper writes the parameter and its
                                // default value into the method. It receives outputViewItems, so
                                // anything it logs lands in the same collection Run flushes.
                                SaveDocumentIDEHelper.InsertParameterInMethod(newParameter,
                                    newParameterDefaultValue,
                                    memberRegion,
                                    member,
                                    projectFile,
                                    true,
                                    document,
                                    this.outputViewItems,
                                    ref saveDocument);
                            }
                            else
                            {
                                // Call path: an EditPoint is moved to the insertion position so
                                // the output entry can report the file, line and column of the
                                // inserted argument.
                                EditPoint beginningInsertionPoint = documentStartPoint.CreateEditPoint();
                                beginningInsertionPoint.MoveToLineAndOffset(line, column);
                                
                                this.outputViewItems.Add(new OutputViewItem("  Inserted argument ...\n",
                                    projectFile,
                                    "  Inserted argument in file '{0}' at line {1}, col {2} ...",
                                    beginningInsertionPoint));

                                // Inserts the argument text at the chosen position; for example,
                                // with index 1 and default value 0 this places "0, " before the
                                // second argument.
                                SaveDocumentIDEHelperDecorator.InsertTextInRegion(document, argumentStr, line, column, ref saveDocument);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Releases the start point even if an insertion threw, before the exception
                // reaches Run.
                MemoryUtil.ReleaseComObject(ref documentStartPoint);
            }

            // Runs once per document, after all of its regions are edited. Because Run calls this
            // routine only for opened documents, only those files get a using directive.
            UpdateUsingDirective(projectFile, document, ref saveDocument);
        }

        /// <summary>
        /// Applies the add edit to a SyntaxEditor buffer instead of the IDE document, with no
        /// backup or undo. It updates regionList, keyed by each collection's first region, to span
        /// the inserted text. Exceptions are logged, not thrown, so a failed preview leaves the
        /// buffer partly edited.
        /// </summary>
        public void AddParameterRunForPreview(SyntaxEditor editor,
            IProjectFile projectFile,
            RegionListDictionary regionList)
        {
            try
            {
                IMethod method = (IMethod)(this.newParameter).Parent;
                bool sameProjectFile = projectFile.Equals(localVariableProjectFile);
                
                // Takes this file's collections from the command's own data; the result is null
                // when the file is not listed, and then nothing changes.
                MemberRegionCollection projectFileRegions = GetMemberRegionCollection(projectFile);

                if (projectFileRegions != null)
                {
                    if (projectFileRegions.Count > 0)
                    {
                        int count = projectFileRegions.Count;
                        // Same last-to-first order as the saved edit, so the preview buffer ends
                        // up with the same text.
                        for (int i = count - 1; i >= 0; i--)
                        {
                            RegionCollection memberRegions = projectFileRegions[i];
                            IMethod member = projectFileRegions.GetMember(memberRegions) as IMethod;

                            if (memberRegions != null)
                            {
                                if (memberRegions.Count > 0)
                                {
                                    IRegion memberRegion = null;
                                    int line = -1;
                                    int column = -1;

                                    GetMemberRegionInfo(memberRegions, ref memberRegion, ref line, ref column);
                                    string argumentStr = GetArgumentStr(memberRegion, memberRegions);

                                    if (member != null)
                                    {
                                        IRegion region = GetMemberRegionForInsertion(member);
                                        int length = 0;
                                        SaveDocumentSyntaxEditorHelper.InsertParameterText(editor.Document,
                                            projectFile,
                                            newParameter,
                                            newParameterDefaultValue,
                                            memberRegion,
                                            member,
                                            ref length);
                                        // The highlight becomes a single-line span starting at the
                                        // chosen region's start and as wide as the length the
                                        // helper reports; start column 12 with length 9 gives
                                        // columns 12 to 21.
                                        regionList[memberRegions[0]].StartLine = regionList[memberRegions[0]].EndLine = memberRegion.StartLine;
                                        regionList[memberRegions[0]].StartColumn = memberRegion.StartColumn;
                                        regionList[memberRegions[0]].EndColumn = memberRegion.StartColumn + length;
                                    }
                                    else
                                    {
                                        SaveDocumentSyntaxEditorHelper.InsertTextAtLineColumn(editor.Document, argumentStr, line, column);
                                        // For a call, the highlight covers exactly the inserted
                                        // text: "x, " inserted at column 20 spans columns 20 to
                                        // 23.
                                        regionList[memberRegions[0]].StartLine = regionList[memberRegions[0]].EndLine = line;
                                        regionList[memberRegions[0]].StartColumn = column;
                                        regionList[memberRegions[0]].EndColumn = column + argumentStr.Length;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledException.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Builds the argument text for one call when adding a parameter. A region Length of -3
        /// keeps the bare default value, and -2 wraps it in parentheses. Otherwise, separator
        /// placement follows newParameterIndex compared with the number of argument regions.
        /// </summary>
        private string GetArgumentStr(IRegion memberRegion, RegionCollection memberRegions)
        {
            string argumentStr = newParameterDefaultValue;
            int count = memberRegions.Count;
            if (memberRegion.Length == -3)
            {
                argumentStr = newParameterDefaultValue;
            }
            else if (memberRegion.Length == -2)
            {
                // ()
                argumentStr = "(" + newParameterDefaultValue + ")";
            }
            else
            {
                // A sole zero-width region gets the value with no separator, because there is no
                // neighbouring argument to separate from.
                bool isEmptyRegion = count == 1 &&
                    memberRegions[0].StartLine == memberRegions[0].EndLine &&
                    memberRegions[0].StartColumn == memberRegions[0].EndColumn;
                if (!isEmptyRegion)
                {
                    // Worked cases for 3 argument regions and default value v: index -1 gives "v,
                    // ", index 1 gives "v, " (both inserted before an argument), index 3 gives ",
                    // v", and index 5 gives ", , , v".
                    if (this.newParameterIndex == -1 && count > 0)
                    {
                        // first position
                        argumentStr = argumentStr + ", ";
                    }
                    else if (this.newParameterIndex >= 0 && count > 0 && newParameterIndex < count)
                    {
                        // middle
                        argumentStr = argumentStr + ", ";
                    }
                    else if (this.newParameterIndex > 0 && newParameterIndex == count - 1)
                    {
                        // at last position
                        argumentStr = ", " + newParameterDefaultValue;
                    }
                    else if (this.newParameterIndex >= 0 && newParameterIndex > (count - 1))
                    {
                        // parameter is added at index greater than number of params
                        if (this.newParameterIndex == count)
                        {
                            // insert at last position (just after param with index count - 1)
                            argumentStr = ", " + argumentStr;
                        }
                        else
                        {
                            // will add commas for each empty intermediary position
                            int empty = this.newParameterIndex - (count - 1);
                            // One separator per gap counted from the last existing argument: count
                            // 2 and index 4 gives 4 - 1 = 3 separators, then the value.
                            argumentStr = string.Empty;
                            for (int j = 0; j < empty; j++)
                            {
                                argumentStr = argumentStr + ", ";
                            }
                            argumentStr = argumentStr + newParameterDefaultValue;
                        }                    
                    }
                }
            }
            // For the -3 case, the empty-region case and any index falling outside every branch,
            // this is the bare default value set at the top.
            return argumentStr;
        }

        /// <summary>
        /// Adds a using directive for the namespace of the added parameter's type, or of the
        /// promoted variable's type, when the file does not already import it. The insertion goes
        /// through the IDE document and is logged to outputViewItems.
        /// </summary>
        private void UpdateUsingDirective(IProjectFile projectFile, TextDocument document, ref bool saveDocument)
        {
            IType declaringType = null;
            ITypeDeclaration firstTypeDeclaration = null;
            IClassBase resolvedInitializer = null;

            // A null localVariable means the add operation. The type is resolved in the context of
            // the parameter's method and the first declaration of the type that declares that
            // method, honouring the project's case sensitivity.
            if (this.localVariable == null)
            {
                declaringType = this.newParameter.Parent.Parent;
                firstTypeDeclaration = declaringType.TypeDeclarations.FirstDeclaration;
                resolvedInitializer = this.newParameter.ReturnType.FindType(firstTypeDeclaration,
                    this.newParameter.Parent,
                    localVariableProjectFile.Project.CaseSensitive,
                    true);

            }
            else
            {
                // Promote case: the same resolution, but for the variable's type, in the context
                // of the member that declares the variable.
                declaringType = this.localVariable.Parent.Parent;
                firstTypeDeclaration = declaringType.TypeDeclarations.FirstDeclaration;
                resolvedInitializer = this.localVariable.ReturnType.FindType(firstTypeDeclaration,
                    this.localVariable.Parent,
                    localVariableProjectFile.Project.CaseSensitive,
                    true);
            }
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // Only the first namespace declaration of the file's compilation unit is passed to the
            // namespace check.
            INamespaceDeclaration namespaceDecl = parserService.GetCompilationUnitFromProjectFile(projectFile).NamespaceDeclarations[0];
            IRegion usingDirectiveRegion = null;
            IUsing existingUsing = null;
            // Nothing is inserted when the type cannot be resolved or its declaring type has no
            // first declaration.
            if (firstTypeDeclaration != null && resolvedInitializer != null)
            {
                // Besides the yes or no answer, the check returns where a directive would go
                // through usingDirectiveRegion, and the using object to write through
                // existingUsing.
                if (!UsingHelper.IsNamespaceExistInProjectFile(namespaceDecl,
                    resolvedInitializer.Namespace.FullyQualifiedName,
                    firstTypeDeclaration,
                    projectFile,
                    ref usingDirectiveRegion,
                    ref existingUsing))
                {
                    // The ambience for the project file turns the using object into source text in
                    // that file's language.
                    AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);
                    string strUsing = ambience.Convert(existingUsing);

                    TextPoint documentStartPoint = null;
                    try
                    {
                        documentStartPoint = document.StartPoint;
                        EditPoint localVarRegionDocumentStartPoint = documentStartPoint.CreateEditPoint();
                        localVarRegionDocumentStartPoint.MoveToLineAndOffset(usingDirectiveRegion.StartLine, usingDirectiveRegion.StartColumn);
                        // The output entry points at the directive's insertion position, computed
                        // from the document start like the argument entries.
                        this.outputViewItems.Add(new OutputViewItem("  Inserted using directive to type ...\n",
                            projectFile,
                            "  Inserted using directive in file '{0}' at line {1}, col {2} ...",
                            localVarRegionDocumentStartPoint));
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject(ref documentStartPoint);
                    }
                    
                    // Inserted at the start of usingDirectiveRegion. This happens after all
                    // argument and declaration edits in this file, so it cannot shift regions
                    // still waiting to be edited.
                    SaveDocumentIDEHelperDecorator.InsertTextInRegion(document, strUsing,
                        usingDirectiveRegion.StartLine, usingDirectiveRegion.StartColumn,
                        ref saveDocument);
                }
            }
        }

        /// <summary>
        /// Applies the promote edit to a SyntaxEditor buffer for preview. It keeps regionList
        /// aligned by shifting entries whenever a line is added or removed and by resizing entries
        /// for inserted text. Exceptions are logged, not thrown.
        /// </summary>
        public void PromoteLocalVariableToParameterRunForPreview(SyntaxEditor editor,
            IProjectFile projectFile,
            RegionListDictionary regionList)
        {
            try
            {
                MemberRegionCollection projectFileRegions = GetMemberRegionCollection(projectFile);

                if (projectFileRegions != null)
                {
                    if (projectFileRegions.Count > 0)
                    {
                        // Only the file that declares the variable has its declaration changed;
                        // logged limits that change to one per call.
                        bool sameProjectFile = projectFile.Equals(localVariableProjectFile);
                        bool logged = false;

                        int count = projectFileRegions.Count;
                        for (int i = count - 1; i >= 0; i--)
                        {
                            RegionCollection memberRegions = projectFileRegions[i];
                            IMethod member = projectFileRegions.GetMember(memberRegions) as IMethod;

                            if (memberRegions != null)
                            {
                                if (memberRegions.Count > 0)
                                {
                                    IRegion memberRegion = memberRegions[0];
                                    int line = memberRegion.StartLine;
                                    int column = memberRegion.StartColumn;
                                    // Same argument text rules as the saved promotion.
                                    string argumentStr = this.GetArgumentText(memberRegions);

                                    // Because collections are walked from last to first, the
                                    // declaration is changed while processing the first collection
                                    // met whose region compares before the variable's region. By
                                    // then every collection that compares after it has already
                                    // been edited.
                                    if (sameProjectFile && !logged)
                                    {
                                        if (memberRegion.CompareTo(localVariableRegion) < 0)
                                        {
                                            if (commentVariableDeclaration)
                                            {
                                                bool isCommented = false;
                                                SaveDocumentSyntaxEditorHelper.InsertLocalVariableDeclaration(localVariable,
                                                    projectFile,
                                                    editor,
                                                    promoteToParameterString,
                                                    ref isCommented);
                                                if (isCommented)
                                                {
                                                    // Commenting the declaration adds one line to the
                                                    // buffer, so the regionList entries from collection
                                                    // i onward are shifted by +1 line to stay on their
                                                    // text.
                                                    SaveDocumentSyntaxEditorHelper.ShiftRegionLines(1,
                                                        i,
                                                        regionList);
                                                }
                                            }
                                            else
                                            {
                                                // Deletes the declaration text from the buffer; the
                                                // line itself is removed only when nothing else is
                                                // left on it.
                                                SaveDocumentSyntaxEditorHelper.RemoveLocalVariableText(localVariable,
                                                    editor.Document);
                                                if (SaveDocumentSyntaxEditorHelper.IsLineBlank(editor,
                                                    localVariable.Region.StartLine))
                                                {
                                                    SaveDocumentSyntaxEditorHelper.DeleteLine(editor,
                                                        localVariable.Region.StartLine);
                                                    // Removing the blank line moves later text up by one
                                                    // line, so the regionList entries from collection i
                                                    // onward are shifted by -1.
                                                    SaveDocumentSyntaxEditorHelper.ShiftRegionLines(-1,
                                                        i,
                                                        regionList);
                                                }
                                            }
                                            logged = true;
                                        }
                                    }

                                    if (member != null)
                                    {
                                        // Anchor region: the parameter list when the method has
                                        // none, otherwise the first or last parameter depending on
                                        // isOptional.
                                        IRegion region = GetMemberRegionForInsertion(member);
                                        int length = 0;
                                        SaveDocumentSyntaxEditorHelper.InsertParameterDeclaration(member,
                                            localVariable,
                                            region,
                                            projectFile,
                                            editor.Document,
                                            this.isOptional,
                                            localVariableInitExpressionString,
                                            out length);
                                        // The highlight keeps its start and is widened to the
                                        // declaration length the helper reports through length.
                                        regionList[memberRegions[0]].EndColumn = regionList[memberRegions[0]].StartColumn + length;
                                    }
                                    else
                                    {
                                        SaveDocumentSyntaxEditorHelper.InsertTextAtLineColumn(editor.Document,
                                            argumentStr,
                                            line, column);
                                        // Moves the affected regionList entries to account for the
                                        // inserted argument text, starting from this collection's
                                        // index.
                                        SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(argumentStr,
                                            memberRegion,
                                            i,
                                            regionList);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledException.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// The argument text inserted at a call's first region: -2 wraps the initializer in
        /// parentheses, -3 or an empty sole argument region uses it alone, and any other region
        /// gets a trailing separator because the argument is always inserted first.
        /// </summary>
        private string GetArgumentText(RegionCollection memberRegions)
        {
            IRegion memberRegion = memberRegions[0];
            if (memberRegion.Length == -2)
            {
                return "(" + this.localVariableInitExpressionString + ")";
            }
            // With initializer "count + 1", a Length -2 region yields "(count + 1)", a Length -3
            // or sole zero-width region yields "count + 1", and any other region yields "count +
            // 1, ".
            if (memberRegion.Length != -3 && !(memberRegions.Count == 1 && memberRegion.StartLine == memberRegion.EndLine && memberRegion.StartColumn == memberRegion.EndColumn))
            {
                return this.localVariableInitExpressionString + ", ";
            }
            return this.localVariableInitExpressionString;
        }

        /// <summary>
        /// Saved counterpart of the promote preview. It changes the declaration once in the
        /// declaring file, then inserts the parameter into each method declaration and the argument
        /// into each call. Finally it adds a using directive if the variable's type namespace is
        /// not yet imported.
        /// </summary>
        private void PromoteLocalVariableToParameterRun(IProjectFile projectFile,
            TextDocument document,
            MemberRegionCollection projectFileRegions,
            ref bool saveDocument)
        {
            // Files other than the variable's own file receive only parameter and argument
            // insertions.
            bool sameProjectFile = projectFile.Equals(localVariableProjectFile);
            bool logged = false;
            
            TextPoint documentStartPoint = null;

            try
            {
                documentStartPoint = document.StartPoint;

                int count = projectFileRegions.Count;
                for (int i = count - 1; i >= 0; i--)
                {
                    RegionCollection memberRegions = projectFileRegions[i];
                    IMethod member = projectFileRegions.GetMember(memberRegions) as IMethod;
                    if (memberRegions != null)
                    {
                        if (memberRegions.Count > 0)
                        {
                            IRegion memberRegion = memberRegions[0];
                            int line = memberRegion.StartLine;
                            int column = memberRegion.StartColumn;
                            string argumentStr = this.GetArgumentText(memberRegions);

                            // The declaration is handled once, while processing the first
                            // collection, walking backwards, whose region compares before the
                            // variable's region. Later text has already been edited by then, so
                            // deleting a line cannot move regions that still need editing.
                            if (sameProjectFile && !logged)
                            {
                                if (memberRegion.CompareTo(localVariableRegion) < 0)
                                {
                                    if (this.commentVariableDeclaration)
                                    {
                                        // Keeps the declaration in the file but commented out with
                                        // the marker text.
                                        SaveDocumentIDEHelper.InsertVariableComment(this.localVariable,
                                            projectFile ,
                                            document,
                                            promoteToParameterString, ref saveDocument);
                                    }
                                    else
                                    {
                                        IRegion localVariableDeclStatement = SaveDocumentIDEHelper.DeleteVariableRegion(this.localVariable,
                                            document, ref saveDocument);
                                        // Checked after the deletion, so a declaration that shared
                                        // its line with other code leaves that line in place.
                                        if (SaveDocumentIDEHelper.IsLineBlank(document, this.localVariable.Region.StartLine))
                                        {
                                            SaveDocumentIDEHelper.DeleteLine(document, this.localVariable.Region.StartLine, ref saveDocument);
                                        }
                                    }
                                    
                                    logged = true;
                                }
                            }

                            if (member != null)
                            {
                                // The anchor depends on isOptional: with existing parameters,
                                // optional promotions anchor on the last parameter and the rest on
                                // the first.
                                IRegion region = GetMemberRegionForInsertion(member);
                                // Writes the parameter, using the initializer and isOptional, and
                                // receives outputViewItems so its entries are flushed with the
                                // others in Run.
                                SaveDocumentIDEHelper.InsertLocalAsParameter(member,
                                    this.localVariable,
                                    region,
                                    projectFile,
                                    document,
                                    this.isOptional,
                                    this.localVariableInitExpressionString,
                                    this.outputViewItems,
                                    ref saveDocument);
                            }
                            else 
                            {
                                // Call path: the EditPoint marks the first argument's start, where
                                // GetArgumentText's text goes, and anchors the output entry.
                                EditPoint beginningInsertionPoint = documentStartPoint.CreateEditPoint();
                                beginningInsertionPoint.MoveToLineAndOffset(line, column);

                                this.outputViewItems.Add(new OutputViewItem("  Inserted argument ...\n",
                                    projectFile,
                                    "  Inserted argument in file '{0}' at line {1}, col {2} ...",
                                    beginningInsertionPoint));

                                SaveDocumentIDEHelperDecorator.InsertTextInRegion(document, argumentStr, line, column, ref saveDocument);
                            }

                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref documentStartPoint);
            }
            
            // Runs after all regions in this document have been edited, as in the add operation.
            UpdateUsingDirective(projectFile, document, ref saveDocument);
        }

        
        /// <summary>
        /// Reorders argument or parameter text in a SyntaxEditor buffer for preview, and resizes
        /// the regionList entry of each collection to cover the reordered text. Exceptions are
        /// logged, not thrown.
        /// </summary>
        public void ReorderParametersRunForPreview(SyntaxEditor editor,
            IProjectFile projectFile,
            RegionListDictionary regionList)
        {
            try
            {
                string documentText = string.Empty;
                // The file content is read once. Each replacement copies text from this snapshot
                // by the source region's offsets, so text already replaced in the buffer never
                // feeds a later replacement.
                FileUtilityService.GetProjectItemContent(projectFile, out documentText);

                MemberRegionCollection projectFileRegions = GetMemberRegionCollection(projectFile);

                if (projectFileRegions != null)
                {
                    if (projectFileRegions.Count > 0)
                    {
                        int count = projectFileRegions.Count;
                        for (int i = count - 1; i >= 0; i--)
                        {
                            RegionCollection memberRegions = projectFileRegions[i];
                            if (memberRegions != null)
                            {
                                if (memberRegions.Count > 0)
                                {
                                    int size = memberRegions.Count;
                                    IRegion memberRegionBeforeLastRegion = regionList[memberRegions[0]];
                                    // Regions are replaced from last to first so that a
                                    // replacement of a different length does not move regions
                                    // still to be replaced.
                                    for (int j = size - 1; j >= 0; j--)
                                    {
                                        IRegion currentRegion = memberRegions[j];
                                        // Skips positions with no entry in the index array, and
                                        // entries pointing past the collection; such regions keep
                                        // their text.
                                        if (this.parametersNewIndex.Length > j && this.parametersNewIndex[j] < size)
                                        {
                                            IRegion associatedRegion = memberRegions[this.parametersNewIndex[j]];
                                            int currentRegionEndOffset = currentRegion.EndOffset;
                                            int currentRegionStartOffset = currentRegion.StartOffset;
                                            int startLine = currentRegion.StartLine;
                                            int startColumn = currentRegion.StartColumn;
                                            int endLine = currentRegion.EndLine;
                                            int endColumn = currentRegion.EndColumn;
                                            // Source text for region j, for example with indexes
                                            // {2, 0, 1} and three regions: region 0 receives the
                                            // text of region 2, region 1 that of region 0, and
                                            // region 2 that of region 1.
                                            string replacedText = documentText.Substring(associatedRegion.StartOffset, (associatedRegion.EndOffset - associatedRegion.StartOffset));

                                            SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(editor.Document,
                                                replacedText, startLine, startColumn, endLine, endColumn);
                                            // diff is the replaced region's width on its last
                                            // line: the end column when it spans lines, otherwise
                                            // end minus start; columns 10 to 13 give 3.
                                            int diff = 0;
                                            if (endLine > startLine)
                                            {
                                                diff = endColumn;
                                            }
                                            else
                                            {
                                                diff = endColumn - startColumn;
                                            }
                                            // The last region sets where the highlight ends: end
                                            // column 13, replacement length 5 and diff 3 give 13 +
                                            // 5 - 3 = 15.
                                            if (j == size - 1)
                                            {
                                                regionList[memberRegions[0]].EndLine = endLine;
                                                regionList[memberRegions[0]].EndColumn = endColumn + replacedText.Length - diff;
                                            }
                                            else
                                            {
                                                // Earlier regions change the width of text on the
                                                // line of the collection's last region, so the
                                                // helper moves the recorded end columns by the size
                                                // change.
                                                SaveDocumentSyntaxEditorHelper.AdjustRegionEndColumns(memberRegions[memberRegions.Count-1].EndLine,
                                                    replacedText.Length - diff, j, 
                                                    memberRegions, regionList);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledException.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Saved counterpart of the reorder preview. Each region collection gets an output entry at
        /// its first region, then its regions are replaced from last to first with text copied from
        /// the original file content.
        /// </summary>
        private void ReorderParametersRun(IProjectFile projectFile,
            TextDocument document,
            MemberRegionCollection projectFileRegions,
            ref bool saveDocument)
        {
            string documentText = string.Empty;
            // Snapshot of the file before any replacement; the offsets of every region refer to
            // this text, not to the document being edited.
            FileUtilityService.GetProjectItemContent(projectFile, out documentText);

            TextPoint documentStartPoint = null;
            
            try
            {
                documentStartPoint = document.StartPoint;
                int count = projectFileRegions.Count;
                for (int i = count - 1; i >= 0; i--)
                {
                    RegionCollection memberRegions = projectFileRegions[i];
                    if (memberRegions != null)
                    {
                        if (memberRegions.Count > 0)
                        {
                            // The output entry is created from the document start and placed at
                            // the collection's first region.
                            EditPoint beginningInsertionPoint = documentStartPoint.CreateEditPoint();
                            beginningInsertionPoint.MoveToLineAndOffset(memberRegions[0].StartLine, memberRegions[0].StartColumn);

                            this.outputViewItems.Add(new OutputViewItem("  Reordering parameters ...\n",
                                projectFile,
                                "  Reordering parameters in file '{0}' at line {1}, col {2} ...",
                                beginningInsertionPoint));

                            int size = memberRegions.Count;
                            for (int j = size - 1; j >= 0; j--)
                            {
                                IRegion currentRegion = memberRegions[j];
                                // Same guard as the preview: only positions with an in-range
                                // source index are replaced.
                                if (this.parametersNewIndex.Length > j && this.parametersNewIndex[j] < size)
                                {
                                    IRegion associatedRegion = memberRegions[this.parametersNewIndex[j]];
                                    int currentRegionEndOffset = currentRegion.EndOffset;
                                    int currentRegionStartOffset = currentRegion.StartOffset;
                                    int startLine = currentRegion.StartLine;
                                    int startColumn = currentRegion.StartColumn;
                                    int endLine = currentRegion.EndLine;
                                    int endColumn = currentRegion.EndColumn;
                                    string replacedText = documentText.Substring(associatedRegion.StartOffset, (associatedRegion.EndOffset - associatedRegion.StartOffset));
                                    // Replacing from the end of the collection keeps the line and
                                    // column values of earlier regions valid for their own
                                    // replacements.
                                    SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(document, replacedText, startLine, startColumn, endLine, endColumn, ref saveDocument);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref documentStartPoint);
            }
        }

        /// <summary>
        /// Deletes the listed parameter regions, and one neighbouring separator for each, from a
        /// SyntaxEditor buffer for preview. The regionList entry of each collection is kept
        /// covering the text that remains. Exceptions are logged, not thrown.
        /// </summary>
        public void RemoveParametersRunForPreview(SyntaxEditor editor,
            IProjectFile projectFile,
            RegionListDictionary regionList)
        {
            try
            {
                MemberRegionCollection projectFileRegions = GetMemberRegionCollection(projectFile);

                if (projectFileRegions != null)
                {
                    if (projectFileRegions.Count > 0)
                    {
                        int count = projectFileRegions.Count;
                        for (int i = count - 1; i >= 0; i--)
                        {
                            RegionCollection memberRegions = projectFileRegions[i];
                            if (memberRegions != null)
                            {
                                if (memberRegions.Count > 0)
                                {
                                    // The highlight is first stretched to the end of the
                                    // collection's last region, then shrunk below as text is
                                    // removed.
                                    regionList[memberRegions[0]].EndLine = memberRegions[memberRegions.Count-1].EndLine;
                                    regionList[memberRegions[0]].EndColumn = memberRegions[memberRegions.Count-1].EndColumn;

                                    int size = memberRegions.Count;
                                    int length = this.parametersNewIndex.Length;
                                    // size counts the regions still present, so the checks below
                                    // treat the current last remaining region as last.
                                    for (int j = length - 1; j >= 0; j--)
                                    {
                                        int neIndex = this.parametersNewIndex[j];
                                        if (neIndex < size)
                                        {
                                            IRegion currentRegion = memberRegions[neIndex];
                                            int firstLine = -1;
                                            int firstColumn = -1;
                                            int secondLine = -1;
                                            int secondColumn = -1;
                                            // A region followed by another is deleted up to the
                                            // next region's start, taking the separator after it;
                                            // a last region is deleted from the previous region's
                                            // end, taking the separator before it.
                                            if (neIndex < size - 1)
                                            {
                                                IRegion nextRegion = memberRegions[neIndex + 1];
                                                int nextRegionStartOffset = nextRegion.StartOffset;
                                                int currentRegionStartOffset = currentRegion.StartOffset;
                                                firstLine = currentRegion.StartLine;
                                                firstColumn = currentRegion.StartColumn;
                                                secondLine = nextRegion.StartLine;
                                                secondColumn = nextRegion.StartColumn;
                                            }
                                            else
                                            {
                                                if (neIndex > 0)
                                                {
                                                    IRegion previousRegion = memberRegions[neIndex - 1];
                                                    int currentRegionEndOffset = currentRegion.EndOffset;
                                                    int previousRegionEndOffset = previousRegion.EndOffset;
                                                    firstLine = previousRegion.EndLine;
                                                    firstColumn = previousRegion.EndColumn;
                                                }
                                                else
                                                {
                                                    int currentRegionEndOffset = currentRegion.EndOffset;
                                                    int currentRegionStartOffset = currentRegion.StartOffset;
                                                    firstLine = currentRegion.StartLine;
                                                    firstColumn = currentRegion.StartColumn;
                                                }
                                                secondLine = currentRegion.EndLine;
                                                secondColumn = currentRegion.EndColumn;
                                            }
                                            SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(editor.Document,
                                                firstLine, firstColumn, secondLine, secondColumn);

                                            // A deletion ending on the highlight's end line
                                            // shortens the end column by the deleted width;
                                            // otherwise the end line moves up by the number of
                                            // lines removed.
                                            if (secondLine == regionList[memberRegions[0]].EndLine)
                                            {
                                                regionList[memberRegions[0]].EndColumn -= (secondColumn - firstColumn);
                                            }
                                            else
                                            {
                                                regionList[memberRegions[0]].EndLine -= ( secondLine - firstLine );
                                            }
                                            size--;
                                        }
                                    }
                                    // If everything was removed and the highlight is zero width on
                                    // one line, it is widened by one column on each side.
                                    if (regionList[memberRegions[0]].StartLine == regionList[memberRegions[0]].EndLine)
                                    {
                                        if (regionList[memberRegions[0]].StartColumn == regionList[memberRegions[0]].EndColumn)
                                        {
                                            regionList[memberRegions[0]].StartColumn -=1;
                                            regionList[memberRegions[0]].EndColumn +=1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledException.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Saved counterpart of the removal preview. Each collection gets an output entry at its
        /// first region, then the listed regions are deleted along with a neighbouring separator.
        /// </summary>
        private void RemoveParametersRun(IProjectFile projectFile,
            TextDocument document,
            MemberRegionCollection projectFileRegions,
            ref bool saveDocument)
        {
            TextPoint documentStartPoint = null;

            try
            {
                documentStartPoint = document.StartPoint;

                int count = projectFileRegions.Count;
                for (int i = count - 1; i >= 0; i--)
                {
                    RegionCollection memberRegions = projectFileRegions[i];
                    if (memberRegions != null)
                    {
                        if (memberRegions.Count > 0)
                        {
                            EditPoint beginningInsertionPoint = documentStartPoint.CreateEditPoint();
                            beginningInsertionPoint.MoveToLineAndOffset(memberRegions[0].StartLine, memberRegions[0].StartColumn);

                            this.outputViewItems.Add(new OutputViewItem("  Removing parameter ...\n",
                                projectFile,
                                "  Removing parameter in file '{0}' at line {1}, col {2} ...",
                                beginningInsertionPoint));

                            int size = memberRegions.Count;
                            int length = this.parametersNewIndex.Length;
                            // Walks the index array from its end. Removing {1, 2} from three
                            // regions deletes from region 1's end to region 2's end first; with
                            // size now 2, index 1 is last, so the span from region 0's end to
                            // region 1's end goes next, leaving region 0.
                            for (int j = length - 1; j >= 0; j--)
                            {
                                int neIndex = this.parametersNewIndex[j];   // not really neIndex; represents region index to be removed
                                if (neIndex < size)
                                {
                                    IRegion currentRegion = memberRegions[neIndex];
                                    int firstLine = -1;
                                    int firstColumn = -1;
                                    int secondLine = -1;
                                    int secondColumn = -1;
                                    // Not the last remaining region: delete from its start to the
                                    // next region's start, so the separator after it goes too.
                                    if (neIndex < size - 1)
                                    {
                                        IRegion nextRegion = memberRegions[neIndex + 1];
                                        int nextRegionStartOffset = nextRegion.StartOffset;
                                        int currentRegionStartOffset = currentRegion.StartOffset;
                                        firstLine = currentRegion.StartLine;
                                        firstColumn = currentRegion.StartColumn;
                                        secondLine = nextRegion.StartLine;
                                        secondColumn = nextRegion.StartColumn;
                                    }
                                    else
                                    {
                                        // Last remaining region with a predecessor: the deletion
                                        // starts at the predecessor's end, removing the separator
                                        // in front.
                                        if (neIndex > 0)
                                        {
                                            IRegion previousRegion = memberRegions[neIndex - 1];
                                            int currentRegionEndOffset = currentRegion.EndOffset;
                                            int previousRegionEndOffset = previousRegion.EndOffset;
                                            firstLine = previousRegion.EndLine;
                                            firstColumn = previousRegion.EndColumn;
                                        }
                                        else
                                        {
                                            int currentRegionEndOffset = currentRegion.EndOffset;
                                            int currentRegionStartOffset = currentRegion.StartOffset;
                                            // Only remaining region: exactly its own text is
                                            // deleted, since there is no separator to take.
                                            firstLine = currentRegion.StartLine;
                                            firstColumn = currentRegion.StartColumn;
                                        }
                                        secondLine = currentRegion.EndLine;
                                        secondColumn = currentRegion.EndColumn;
                                    }
                                    SaveDocumentIDEHelperDecorator.DeleteTextInRegion(document, firstLine, firstColumn, secondLine, secondColumn, ref saveDocument);
                                    // One fewer region remains, which decides whether the next
                                    // index is treated as last.
                                    size--;
                                }
                            }
                        }
                    }
                }

            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref documentStartPoint);
            }
        }
        
        // returns the memberRegion, line and column for a RegionCollection
        private void GetMemberRegionInfo(RegionCollection memberRegions,
            ref IRegion memberRegion,
            ref int line,
            ref int column)
        {
            // A negative index anchors at the first region's start, so the new text goes before
            // the first argument.
            if (this.newParameterIndex < 0)
            {
                // handle negative, insert on first position
                memberRegion = memberRegions[0];
                line = memberRegion.StartLine;
                column = memberRegion.StartColumn;
                return;
            }
            // An index inside the collection anchors at that region's start, placing the new
            // argument before the current one at that index.
            if (this.newParameterIndex <= memberRegions.Count - 1)
            {
                memberRegion = memberRegions[this.newParameterIndex];
                line = memberRegion.StartLine;
                column = memberRegion.StartColumn;
                return;
            }
            if (this.newParameterIndex == 0)
            {
                if (memberRegions.Count == 1)
                {
                    memberRegion = memberRegions[0];
                    line = memberRegion.StartLine;
                    column = memberRegion.StartColumn;
                    return;
                }
            }
            // Past the last region, a clone of the last region is collapsed to its end and used as
            // the anchor. With two regions and index 4, the insertion point is the end of region
            // 1.
            memberRegion = memberRegions[memberRegions.Count - 1].Clone();
            memberRegion.StartLine = memberRegion.EndLine;
            memberRegion.StartColumn = memberRegion.EndColumn;
            line = memberRegion.EndLine;
            column = memberRegion.EndColumn;
        }

        // returns only member regions for the passed project file
        private MemberRegionCollection GetMemberRegionCollection(IProjectFile projectFile)
        {
            // Linear search using Equals on the project file; the first match wins, and null means
            // the file has no regions.
            if (this.projectFileMemberRegions != null)
            {
                if (this.projectFileMemberRegions.Count > 0)
                {
                    int count = projectFileMemberRegions.Count;

                    for (int i = 0; i < count; i++)
                    {
                        ProjectFileMemberRegions projectFileRegion = projectFileMemberRegions[i];
                        if (projectFile.Equals(projectFileRegion.ProjectFile))
                        {
                            return projectFileRegion.MemberRegions;
                        }
                    }
                }
            }
            return null;
        }

        // returns the member region that will be used as insertion point
        private IRegion GetMemberRegionForInsertion(IMethod member)
        {
            // A method with no parameters uses its whole parameter region as the anchor; otherwise
            // optional promotions use the last parameter's region and all other cases use the
            // first.
            if ((member.Parameters.Count == 0))
            {
                return member.ParameterRegion;
            }
            else
            {
                if (isOptional)
                {
                    // Reads the parameter list through IParameters, so the method object must also
                    // implement that interface, or the cast throws.
                    return ((IParameters)member).Parameters[((IParameters)member).Parameters.Count - 1].Region;
                }
                return member.Parameters[0].Region;
            }
        }

        /// <summary>
        /// Drops references only when disposing is true, after the base class has run.
        /// outputViewItems is emptied before being released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                this.parametersNewIndex = null;
                this.localVariable = null;
                this.localVariableRegion = null;
                this.localVariableProjectFile = null;
                this.historyOperation = HistoryItemOperation.Unknown;
                this.ambienceAddin = null;
                this.fileUtilityService = null;
                this.outputViewPane = null;
                this.projectFileMemberRegions = null;
                if (this.outputViewItems != null)
                {
                    this.outputViewItems.Clear();
                    this.outputViewItems = null;
                }
            }
        }
    }
}
