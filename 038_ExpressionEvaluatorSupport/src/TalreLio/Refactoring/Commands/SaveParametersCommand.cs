/*
 * Applies one parameter refactoring (add a parameter, promote a local variable to a parameter,
 * remove parameters or reorder them) to every file listed in a per-file collection of member
 * regions, either in the IDE text documents or in a syntax-editor preview buffer. The constructor
 * that is called fixes the operation and stores its inputs. Run backs the files up, sends each
 * file with regions to the matching *IDE method, registers it for undo and reparses it, then
 * writes one log to the output pane. The edit loops walk member regions and region lists from last
 * to first, so that, with lists in document order, an edit does not move regions still waiting to
 * be handled. A SaveCanceledException or any other exception rolls back through the backup
 * service, while the *RunForPreview methods repeat the edits on a preview editor and move the
 * highlight ranges in a RegionListDictionary.
 */
using System;
using System.Globalization;

using EnvDTE;

using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Refactoring.Commands
{
    /// <summary>
    /// One instance serves one operation: the constructor chosen decides which of the fields below
    /// are filled, and Run or a preview method then reads them.
    /// </summary>
    public sealed class SaveParametersCommand : AbstractCommand
    {
        /// <summary>
        /// Parameter being added; read by the add-parameter path and by ImportTypeNamespaceIDE
        /// whenever localVariable is null.
        /// </summary>
        private IParameter newParameter;
        /// <summary>
        /// Target argument position for the added parameter. A negative value selects the first
        /// region, a value inside the list selects that region, and a value past the end selects
        /// the end of the last region; see GetRegionPartFromRegionCollection and
        /// CreateParameterText.
        /// </summary>
        private int newParameterIndex;
        /// <summary>
        /// For RemoveParameters, the region indexes to delete, taken from the last entry back. For
        /// ReorderParameters, newIndexes[i] is the index of the region whose original text is
        /// copied into slot i.
        /// </summary>
        private int[] newIndexes;
        /// <summary>
        /// Selects the last existing parameter's region instead of the first in
        /// GetInsertNewParameterIndex, and is passed on to the helpers that write the promoted
        /// parameter.
        /// </summary>
        private bool isOptional;
        /// <summary>
        /// Local variable being promoted; when it is non-null, ImportTypeNamespaceIDE imports the
        /// namespace of its type instead of the new parameter's type.
        /// </summary>
        private ILocalVariable localVariable;
        /// <summary>
        /// Region of the declaration, captured at construction; every call-site region is compared
        /// with it to find where the declaration must be commented out or deleted.
        /// </summary>
        private IRegion localVariableRegion;
        /// <summary>
        /// File that holds the changed declaration. Each processed file is matched against it to
        /// decide whether declaration-level edits apply, and its project supplies the
        /// case-sensitivity flag for type lookup.
        /// </summary>
        private IProjectFile projectFile;
        /// <summary>
        /// True comments out the local variable's declaration; false deletes it, along with its
        /// line if nothing but whitespace is left on it.
        /// </summary>
        private bool commentVariableDeclaration;
        /// <summary>
        /// Chooses the edit branch and the banner texts in Run; Dispose resets it to Unknown.
        /// </summary>
        private HistoryItemOperation operation;
        private FileUtilityService fileUtilityService;
        private IAmbienceAddInService ambienceAddInService;
        private OutputViewService outputService;
        /// <summary>
        /// Per-file lists of member regions. Each member maps to a RegionCollection whose entries
        /// mark argument or parameter positions, and these positions drive every edit.
        /// </summary>
        private ProjectFileMemberRegionsListDictionary projectFileMemberRegions;
        /// <summary>
        /// Argument text inserted at call sites when a parameter is added, before any comma or
        /// parenthesis is added around it.
        /// </summary>
        private string newParameterDefaultValue = string.Empty;
        /// <summary>
        /// Initializer text of the promoted variable, inserted as the argument at each call site.
        /// </summary>
        private string localVariableInitExpressionString = string.Empty;
        /// <summary>
        /// Log entries gathered across all files, written in one batch by FlushOutputText after the
        /// file loop ends.
        /// </summary>
        private OutputViewItemCollection outputTextCollection = new OutputViewItemCollection();

        #region Public methods

        /// <summary>
        /// Resolves the file, ambience and output services from the service manager; the other
        /// constructors chain here first, so the services exist before any operation field is set.
        /// </summary>
        public SaveParametersCommand()
        {
            this.fileUtilityService = (FileUtilityService)ServiceManager.Services.GetService(typeof(FileUtilityService));
            this.ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            this.outputService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
        }

        /// <summary>
        /// Sets up the promote-local-variable operation. The variable's region and project file are
        /// read here, so the declaration comparison in the edit methods uses the position from
        /// before any edit.
        /// </summary>
        public SaveParametersCommand(ProjectFileMemberRegionsListDictionary projectFileMemberRegions, ILocalVariable localVariable, string localVariableInitExpressionString, bool isOptional, bool commentVariableDeclaration)
            : this()
        {
            this.localVariable = localVariable;
            this.localVariableRegion = localVariable.Region;
            this.projectFile = localVariable.Parent.ProjectFile;
            this.commentVariableDeclaration = commentVariableDeclaration;
            this.isOptional = isOptional;
            IRegion localVarInitExpressionRegion = null;
            if (localVariable.InitExpression != null)
                localVarInitExpressionRegion = localVariable.InitExpression.Region;
            // The caller supplies the initializer text ready to paste; it is not rebuilt from
            // InitExpression.
            this.localVariableInitExpressionString = localVariableInitExpressionString;
            this.projectFileMemberRegions = projectFileMemberRegions;
            this.operation = HistoryItemOperation.AddLocalVariable;
        }

        /// <summary>
        /// Sets up remove or reorder; the caller's operation value decides which meaning newIndexes
        /// has.
        /// </summary>
        public SaveParametersCommand(ProjectFileMemberRegionsListDictionary projectFileMemberRegions, int[] newIndexes, HistoryItemOperation operation)
            : this()
        {
            this.newIndexes = newIndexes;
            this.projectFileMemberRegions = projectFileMemberRegions;
            this.operation = operation;
        }

        /// <summary>
        /// Sets up the add-parameter operation; the new parameter's parent must be an IMethod,
        /// because the explicit cast throws InvalidCastException otherwise.
        /// </summary>
        public SaveParametersCommand(ProjectFileMemberRegionsListDictionary projectFileMemberRegions, IParameter newParameter, string newParameterDefaultValue, int newParameterIndex, HistoryItemOperation operation)
            : this()
        {
            this.newParameter = newParameter;
            this.newParameterDefaultValue = newParameterDefaultValue;
            this.newParameterIndex = newParameterIndex;
            IMethod parent_method = (IMethod)this.newParameter.Parent;
            this.projectFile = parent_method.ProjectFile;
            this.projectFileMemberRegions = projectFileMemberRegions;
            this.operation = operation;
        }

        /// <summary>
        /// Runs the whole operation on the IDE documents: banner, backup, per-file edits, log flush
        /// and final banner, with rollback through the backup service if an exception reaches the
        /// outer catch.
        /// </summary>
        public override void Run()
        {
            // Clears the output pane so it shows only this run; an operation without a case below,
            // such as Unknown, gets no start banner.
            outputService.Clear();
            switch (operation)
            {
                case HistoryItemOperation.AddParameter: outputService.AddRow("\n  ------ Add parameter operation started: ------\n\n"); break;
                case HistoryItemOperation.AddLocalVariable: outputService.AddRow("\n  ------ Promote local variable to parameter operation started: ------\n\n"); break;
                case HistoryItemOperation.RemoveParameters: outputService.AddRow("\n  ------ Remove parameters operation started: ------\n\n"); break;
                case HistoryItemOperation.ReorderParameters: outputService.AddRow("\n  ------ Reorder parameters operation started: ------\n\n"); break;
            }
            IUndoContextService undoContextService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
            IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
            // The backup is taken before any text changes, so UndoAndPop in either catch block can
            // restore the files.
            backupService.Backup(this.projectFileMemberRegions, this.operation);
            // Passed by reference into each edit helper and later into UndoAndPop, so a cancel
            // raised during an edit reaches the rollback.
            bool saveCanceled = false;
            try
            {
                // A null or empty collection skips all edits but still flushes the log and prints
                // the success banner.
                if (this.projectFileMemberRegions != null)
                {
                    if (this.projectFileMemberRegions.Count > 0)
                    {
                        for (int fit = 0, fend = this.projectFileMemberRegions.Count; fit < fend; fit++)
                        {
                            ProjectFileMemberRegions projectFileMemberRegions = this.projectFileMemberRegions[fit];
                            IProjectFile projectFile = projectFileMemberRegions.ProjectFile;
                            MemberRegionCollection memberRegions = projectFileMemberRegions.MemberRegions;
                            // Files whose member list is null or empty are skipped entirely: they
                            // are neither registered for undo nor reparsed.
                            if (memberRegions != null && memberRegions.Count > 0)
                            {
                                bool dataModified = false;
                                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                                TextDocument textDocument = null;
                                try
                                {
                                    // The edit methods need the file's open IDE text document;
                                    // when none is returned, the file is only registered and
                                    // reparsed, with no edit made.
                                    textDocument = Utils.SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
                                    if (null != textDocument)
                                    {
                                        // The operation picks one edit method; each of them writes
                                        // into textDocument and adds entries to
                                        // outputTextCollection.
                                        switch (operation)
                                        {
                                            case HistoryItemOperation.AddParameter:
                                                AddParameterIDE(projectFile, textDocument, memberRegions, ref saveCanceled);
                                                break;
                                            case HistoryItemOperation.AddLocalVariable:
                                                PromoteLocalVariableToParameterIDE(projectFile, textDocument, memberRegions, ref saveCanceled);
                                                break;
                                            case HistoryItemOperation.RemoveParameters:
                                                RemoveParametersIDE(projectFile, textDocument, memberRegions, ref saveCanceled);
                                                break;
                                            case HistoryItemOperation.ReorderParameters:
                                                ReorderParametersIDE(projectFile, textDocument, memberRegions, ref saveCanceled);
                                                break;
                                        }
                                        if (dataModified)
                                        {
                                            if (!(this.ambienceAddInService.SaveAndCloseDocument(textDocument) == true))
                                            {
                                                undoContextService.AddFile(projectFile);
                                                IParseInformation parseInfo = parserService.ParseFile(projectFile);
                                            }
                                        }
                                        else
                                        {
                                            // Registers the edited file with the undo context and
                                            // then reparses it.
                                            undoContextService.AddFile(projectFile);
                                            IParseInformation parseInfo = parserService.ParseFile(projectFile);
                                        }
                                    }
                                    else
                                    {
                                        undoContextService.AddFile(projectFile);
                                        IParseInformation parseInfo = parserService.ParseFile(projectFile);
                                    }
                                }
                                catch (ParserException ex)
                                {
                                    // A parse failure is logged and the loop moves to the next
                                    // file; nothing is rolled back, because the exception does not
                                    // reach the outer catch.
                                    IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                    handledExceptionService.LogExceptionHandler(ex);
                                }
                                finally
                                {
                                    // Runs whether or not the edit threw, so the COM reference to
                                    // the document is released for every file processed.
                                    MemoryUtil.ReleaseComObject(ref textDocument);
                                }
                            }
                        }
                    }
                }
                // Written once after all files, so the log lines for every file appear together,
                // ahead of the Done banner.
                outputService.FlushOutputText(this.outputTextCollection);
                switch (operation)
                {
                    case HistoryItemOperation.AddParameter: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Add parameter operation was done successfully.\n"); break;
                    case HistoryItemOperation.AddLocalVariable: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Promote local variable to parameter operation was done successfully.\n"); break;
                    case HistoryItemOperation.RemoveParameters: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Remove parameters operation was done successfully.\n"); break;
                    case HistoryItemOperation.ReorderParameters: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Reorder parameters operation was done successfully.\n"); break;
                }
                outputService.ActivateOutputPanes(true);
            }
            catch (SaveCanceledException ex)
            {
                // A save cancel raised by a helper ends the whole run: it shows an exclamation
                // box, writes a warning line and restores the backup. This catch must stay ahead
                // of the general Exception catch, which would otherwise take the exception first.
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                string title = string.Empty;
                switch (operation)
                {
                    case HistoryItemOperation.AddParameter: title = "Add Parameter"; break;
                    case HistoryItemOperation.AddLocalVariable: title = "Promote Local Variable To Parameter"; break;
                    case HistoryItemOperation.RemoveParameters: title = "Remove Parameters"; break;
                    case HistoryItemOperation.ReorderParameters: title = "Reorder Parameters"; break;
                }
                messageService.ShowExclamation(ex.Message, title);
                outputService.AddRow(String.Format(CultureInfo.CurrentCulture, "  warning: {0}\n", ex.Message));
                // Pops the backup taken at the start and undoes the edits, receiving the flag the
                // helpers set.
                backupService.UndoAndPop(saveCanceled);
                switch (operation)
                {
                    case HistoryItemOperation.AddParameter: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Add parameter operation failed\n"); break;
                    case HistoryItemOperation.AddLocalVariable: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Promote local variable to parameter operation failed\n"); break;
                    case HistoryItemOperation.RemoveParameters: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Remove parameters operation failed\n"); break;
                    case HistoryItemOperation.ReorderParameters: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Reorder parameters operation failed\n"); break;
                }
                outputService.ActivateOutputPanes(false);
            }
            catch (Exception ex)
            {
                // Any other exception ends the run in the same way, except that it is logged
                // through the exception service and written as an error line instead of shown in a
                // dialog box.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
                outputService.AddRow(String.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));
                backupService.UndoAndPop(saveCanceled);
                switch (operation)
                {
                    case HistoryItemOperation.AddParameter: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Add parameter operation failed\n"); break;
                    case HistoryItemOperation.AddLocalVariable: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Promote local variable to parameter operation failed\n"); break;
                    case HistoryItemOperation.RemoveParameters: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Remove parameters operation failed\n"); break;
                    case HistoryItemOperation.ReorderParameters: outputService.AddRow("\n  ---------------------- Done ----------------------\n  Reorder parameters operation failed\n"); break;
                }
                outputService.ActivateOutputPanes(false);
            }
        }

        /// <summary>
        /// For each member's region list in the file, picks the target region, then either rewrites
        /// the method declaration through AddParameterToMethod or inserts argument text. After the
        /// loop it adds a using directive for the parameter's type when one is missing.
        /// </summary>
        private void AddParameterIDE(IProjectFile projectFile, TextDocument textDocument, MemberRegionCollection memberRegions, ref bool saveCanceled)
        {
            bool isProjectFileFromActiveProject = FileUtility.IsPathFileFromActiveProject(projectFile, this.projectFile);
            EnvDTE.TextPoint textPoint = null;
            try
            {
                // The start point only serves to create edit points that record log positions; it
                // is released in the finally block.
                textPoint = textDocument.StartPoint;
                // Members are handled from last to first, so inserting into a later member leaves
                // the line and column positions of earlier members valid.
                for (int rit = memberRegions.Count - 1; rit >= 0; rit--)
                {
                    RegionCollection regions = memberRegions[rit];
                    // GetMember returns the member the region list belongs to; when it is an
                    // IMethod, the list marks a declaration, otherwise the argument text is
                    // inserted.
                    IMethod method = memberRegions.GetMember(regions) as IMethod;
                    if (regions != null && regions.Count > 0)
                    {
                        IRegion firstRegion = null;
                        int firstRegionLine = -1;
                        int firstRegionColumn = -1;
                        // Finds the region and line/column to insert at from newParameterIndex.
                        // Example: with two argument regions and index 2, the position is the end
                        // of the second argument.
                        GetRegionPartFromRegionCollection(regions, out firstRegion, out firstRegionLine, out firstRegionColumn);
                        string param = CreateParameterText(firstRegion, regions);
                        if (method != null)
                            Utils.SaveDocumentIDEHelper.AddParameterToMethod(newParameter, this.newParameterDefaultValue, firstRegion, method, projectFile, true, textDocument, this.outputTextCollection, ref saveCanceled);
                        else
                        {
                            // This edit point only records where the insertion happens, for the
                            // clickable log entry.
                            EnvDTE.EditPoint editPoint = textPoint.CreateEditPoint();
                            editPoint.MoveToLineAndOffset(firstRegionLine, firstRegionColumn);
                            this.outputTextCollection.Add(new OutputViewItem("  Inserted argument ...\n", projectFile, "  Inserted argument in file '{0}' at line {1}, col {2} ...", editPoint));
                            Utils.SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, param, firstRegionLine, firstRegionColumn, ref saveCanceled);
                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref textPoint);
            }
            
            // Runs after all members in the file are edited, so a using directive inserted near
            // the top does not move the positions used in the loop.
            ImportTypeNamespaceIDE(projectFile, textDocument, ref saveCanceled);
        }

        /// <summary>
        /// Repeats the add-parameter edit in the preview editor and points the RegionListDictionary
        /// entry keyed by regions[0] at the inserted text, so the preview marks what changed.
        /// Exceptions are logged and swallowed, leaving the preview partly edited.
        /// </summary>
        public void AddParameterRunForPreview(ActiproSoftware.SyntaxEditor.SyntaxEditor editor, IProjectFile projectFile, RegionListDictionary regionList)
        {
            try
            {
                bool isProjectFileFromActiveProject = FileUtility.IsPathFileFromActiveProject(projectFile, this.projectFile);

                // Looks up this file's member regions; null or empty means there is nothing to
                // preview.
                MemberRegionCollection memberRegions = getProjectFileMemberRegions(projectFile);
                if (memberRegions != null && memberRegions.Count > 0)
                {
                    for (int rit = memberRegions.Count - 1; rit >= 0; rit--)
                    {
                        RegionCollection regions = memberRegions[rit];
                        IMethod method = memberRegions.GetMember(regions) as IMethod;
                        if (regions != null && regions.Count > 0)
                        {
                            IRegion firstRegion = null;
                            int firstRegionLine = -1;
                            int firstRegionColumn = -1;
                            GetRegionPartFromRegionCollection(regions, out firstRegion,
                                    out firstRegionLine, out firstRegionColumn);

                            string param = CreateParameterText(firstRegion, regions);

                            if (method != null)
                            {
                                IRegion newParameterRegion = GetInsertNewParameterIndex(method);

                                int insertedParamLength = 0;
                                // The helper reports the length of the text it inserted into the
                                // declaration, which sets the end of the highlight below.
                                Utils.SaveDocumentSyntaxEditorHelper.InsertParameterText(editor.Document, projectFile, this.newParameter, this.newParameterDefaultValue, firstRegion,
                                        method, ref insertedParamLength);

                                regionList[regions[0]].StartLine = regionList[regions[0]].EndLine = firstRegion.StartLine;
                                regionList[regions[0]].StartColumn = firstRegion.StartColumn;
                                regionList[regions[0]].EndColumn = firstRegion.StartColumn + insertedParamLength;
                            }
                            else
                            {
                                Utils.SaveDocumentSyntaxEditorHelper.InsertTextAtPosition(editor.Document, param, firstRegionLine, firstRegionColumn);

                                regionList[regions[0]].StartLine = regionList[regions[0]].EndLine = firstRegionLine;
                                regionList[regions[0]].StartColumn = firstRegionColumn;
                                regionList[regions[0]].EndColumn = firstRegionColumn + param.Length;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Builds the argument text inserted at a call site. Region lengths of -3 and -2 are
        /// markers: -3 inserts the bare value and -2 wraps it in parentheses. A single zero-width
        /// region keeps the bare value, and otherwise the comma placement follows newParameterIndex
        /// and the argument count len.
        /// </summary>
        private string CreateParameterText(IRegion region, RegionCollection regions)
        {
            string parameter = this.newParameterDefaultValue;

            int len = regions.Count;

            // Examples with value "0" and len 3: index -1 or index 1 gives "0, " for insertion
            // before an existing argument. Index 3 gives ", 0" for insertion after the last
            // argument. A negative index other than -1 gives the bare value.
            if (region.Length == -3)
                parameter = this.newParameterDefaultValue;
            else if (region.Length == -2)
                parameter = "(" + this.newParameterDefaultValue + ")";
            else
                if (len == 1 && regions[0].StartLine == regions[0].EndLine && regions[0].StartColumn == regions[0].EndColumn) // New/empty parameters region
                ;
            else if (this.newParameterIndex == -1 && len > 0)
                parameter = parameter + ", ";
            else if (this.newParameterIndex >= 0 && len > 0 && this.newParameterIndex < len)
                parameter = parameter + ", ";
            else if (this.newParameterIndex > 0 && this.newParameterIndex == len - 1)
                parameter = ", " + this.newParameterDefaultValue;
            else if (this.newParameterIndex >= 0 && this.newParameterIndex > len - 1)
            {
                // Index equal to the argument count appends one argument after the last one, at
                // the end position chosen by GetRegionPartFromRegionCollection.
                if (this.newParameterIndex == len)
                    parameter = ", " + parameter;
                else
                {
                    // Skipped positions are filled with empty arguments. Example: len 2, index 4
                    // gives distance 4 - 1 = 3 and the text ", , , 0", so the value lands at
                    // position 4 after two empty arguments.
                    int distance = this.newParameterIndex - (len - 1);
                    parameter = "";
                    for (int i = 0; i < distance; i++)
                        parameter = parameter + ", ";
                    parameter = parameter + this.newParameterDefaultValue;
                }
            }

            // The starting value of the default text is returned unchanged by any case that
            // matches no branch.
            return parameter;
        }

        /// <summary>
        /// Promotes the local variable in one file. Each call site gets the initializer text as an
        /// argument, the method declaration gains the parameter, and in the variable's own file the
        /// declaration is commented out or deleted. A using directive for the variable's type is
        /// added at the end.
        /// </summary>
        private void PromoteLocalVariableToParameterIDE(IProjectFile projectFile, TextDocument textDocument, MemberRegionCollection memberRegions, ref bool saveCanceled)
        {
            bool isProjectFileFromActiveProject = FileUtility.IsPathFileFromActiveProject(projectFile, this.projectFile);

            // Makes sure the declaration is changed at most once per file, even though many
            // regions may come before it.
            bool declVarCommented = false;

            EnvDTE.TextPoint textPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;

                // Walks members from last to first; regions after the declaration are therefore
                // edited before the declaration text changes and moves the lines below it.
                for (int rit = memberRegions.Count - 1; rit >= 0; rit--)
                {
                    RegionCollection regions = memberRegions[rit];
                    IMethod method = memberRegions.GetMember(regions) as IMethod;
                    if (regions != null && regions.Count > 0)
                    {
                        IRegion firstRegion = regions[0];
                        int firstRegionLine = firstRegion.StartLine;
                        int firstRegionColumn = firstRegion.StartColumn;

                        string param = this.localVariableInitExpressionString;
                        // Call sites get the initializer text as their argument. It is wrapped in
                        // parentheses for the -2 marker and followed by ", " unless the region has
                        // the -3 marker or is an empty argument region.
                        if (firstRegion.Length == -2)
                            param = "(" + this.localVariableInitExpressionString + ")";
                        else
                            if (regions.Count >= 1)
                            if (firstRegion.Length != -3 && !(regions.Count == 1 && firstRegion.StartLine == firstRegion.EndLine && firstRegion.StartColumn == firstRegion.EndColumn))
                                param = param + ", ";

                        // The declaration is handled only in the file that holds the variable, at
                        // the first region reached in the backward walk that compares before the
                        // declaration's region. If no region in the file compares before it, the
                        // declaration is left as it is.
                        if (isProjectFileFromActiveProject && !declVarCommented)
                        {
                            if (firstRegion.CompareTo(this.localVariableRegion) < 0)
                            {
                                if (this.commentVariableDeclaration)
                                    Utils.SaveDocumentIDEHelper.InsertVariableComment(this.localVariable, projectFile, textDocument, LocalVariableMethodBodyExpressionToken, ref saveCanceled);
                                else
                                {
                                    // Deletes the declaration text; the returned region is not
                                    // needed for the follow-up steps, which use the variable's
                                    // stored region.
                                    IRegion variableDeclRegion = Utils.SaveDocumentIDEHelper.DeleteLocalVariableRegion(this.localVariable, textDocument, ref saveCanceled);
                                    // The line is removed only when the deletion left nothing but
                                    // whitespace on it, so other code sharing the line stays in
                                    // place.
                                    if (Utils.SaveDocumentIDEHelper.IsLineWhitespaceOnly(textDocument, this.localVariable.Region.StartLine))
                                        Utils.SaveDocumentIDEHelper.DeleteLine(textDocument, this.localVariable.Region.StartLine, ref saveCanceled);
                                }
                                declVarCommented = true;
                            }
                        }

                        if (method != null)
                        {
                            // The parameter is written next to the last parameter when isOptional
                            // is set, next to the first otherwise, or into the empty parameter
                            // list.
                            IRegion parameterRegion = GetInsertNewParameterIndex(method);

                            Utils.SaveDocumentIDEHelper.AddLocalVariableAsParameter(method, this.localVariable, parameterRegion, projectFile, textDocument, this.isOptional,
                                    this.localVariableInitExpressionString, this.outputTextCollection, ref saveCanceled);
                        }
                        else
                        {
                            // This edit point only records the insertion position for the output
                            // log.
                            EnvDTE.EditPoint editPoint = textPoint.CreateEditPoint();
                            editPoint.MoveToLineAndOffset(firstRegionLine, firstRegionColumn);
                            this.outputTextCollection.Add(new OutputViewItem("  Inserted argument ...\n", projectFile, "  Inserted argument in file '{0}' at line {1}, col {2} ...", editPoint));
                            Utils.SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, param, firstRegionLine, firstRegionColumn, ref saveCanceled);
                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref textPoint);
            }

            ImportTypeNamespaceIDE(projectFile, textDocument, ref saveCanceled);
        }

        /// <summary>
        /// Adds a using directive for the type of the new parameter, or of the promoted variable
        /// when localVariable is set, if the file does not already import its namespace. Nothing
        /// happens when the type or the type declaration cannot be resolved.
        /// </summary>
        private void ImportTypeNamespaceIDE(IProjectFile projectFile, TextDocument textDocument, ref bool saveCanceled)
        {
            ITypeDeclaration typeDeclaration = null;
            IClassBase lookupClass = null;

            // localVariable is null for the add-parameter operation, so the new parameter's type
            // is looked up; the lookup uses the declaring project's case sensitivity.
            if (this.localVariable == null)
            {
                typeDeclaration = this.newParameter.Parent.Parent.TypeDeclarations.FirstDeclaration;
                lookupClass = this.newParameter.ReturnType.FindType(typeDeclaration, this.newParameter.Parent, this.projectFile.Project.CaseSensitive, true);
            }
            else
            {
                typeDeclaration = this.localVariable.Parent.Parent.TypeDeclarations.FirstDeclaration;
                lookupClass = this.localVariable.ReturnType.FindType(typeDeclaration, this.localVariable.Parent, this.projectFile.Project.CaseSensitive, true);
            }

            // The first namespace declaration of the file's compilation unit is the scope in which
            // an existing using is searched.
            INamespaceDeclaration namespaceDeclaration = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetCompilationUnitFromProjectFile(projectFile).NamespaceDeclarations[0];

            IRegion insertRegion = null;
            IUsing insertUsing = null;

            if (typeDeclaration != null && lookupClass != null)
            {
                // On a miss, the helper fills insertRegion with where the directive goes and
                // insertUsing with the directive to write.
                if (!Utils.UsingHelper.IsNamespaceExistInProjectFile(namespaceDeclaration, lookupClass.Namespace.FullyQualifiedName, typeDeclaration, projectFile, ref insertRegion, ref insertUsing))
                {
                    // The ambience for the file converts the using object into source text in the
                    // file's language.
                    string usingString = AmbienceService.CurrentAmbience(projectFile).Convert(insertUsing);
                    EnvDTE.TextPoint textPoint = null;
                    try
                    {
                        textPoint = textDocument.StartPoint;
                        EnvDTE.EditPoint editPoint = textPoint.CreateEditPoint();
                        // The edit point only records the insert position for the log; the text is
                        // inserted after the COM text point is released.
                        editPoint.MoveToLineAndOffset(insertRegion.StartLine, insertRegion.StartColumn);
                        this.outputTextCollection.Add(new OutputViewItem("  Inserted using directive to type ...\n", projectFile, "  Inserted using directive in file '{0}' at line {1}, col {2} ...", editPoint));
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject(ref textPoint);
                    }
                    Utils.SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, usingString, insertRegion.StartLine, insertRegion.StartColumn, ref saveCanceled);
                }
            }
        }

        /// <summary>
        /// Preview version of the promotion. Besides inserting text, it shifts the line numbers of
        /// the remaining highlight regions whenever the declaration change adds or removes a whole
        /// line. Exceptions are logged and swallowed.
        /// </summary>
        public void PromoteLocalVariableToParameterRunForPreview(ActiproSoftware.SyntaxEditor.SyntaxEditor editor, IProjectFile projectFile, RegionListDictionary regionList)
        {
            try
            {
                MemberRegionCollection memberRegions = getProjectFileMemberRegions(projectFile);
                if (memberRegions != null && memberRegions.Count > 0)
                {
                    // The file match and the once-per-file flag follow the same rules as the IDE
                    // version, so the preview shows the same declaration change.
                    bool isProjectFileFromActiveProject = FileUtility.IsPathFileFromActiveProject(projectFile, this.projectFile);
                    bool declVarCommented = false;
                    for (int rit = memberRegions.Count - 1; rit >= 0; rit--)
                    {
                        RegionCollection regions = memberRegions[rit];
                        IMethod method = memberRegions.GetMember(regions) as IMethod;
                        if (regions != null && regions.Count > 0)
                        {
                            IRegion firstRegion = regions[0];
                            int firstRegionLine = firstRegion.StartLine;
                            int firstRegionColumn = firstRegion.StartColumn;
                            string param = this.localVariableInitExpressionString;
                            if (firstRegion.Length == -2)
                                param = "(" + this.localVariableInitExpressionString + ")";
                            else
                                if (regions.Count >= 1)
                                if (firstRegion.Length != -3 && !(regions.Count == 1 && firstRegion.StartLine == firstRegion.EndLine && firstRegion.StartColumn == firstRegion.EndColumn))
                                    param = param + ", ";

                            if (isProjectFileFromActiveProject && !declVarCommented)
                            {
                                if (firstRegion.CompareTo(this.localVariableRegion) < 0)
                                {
                                    if (this.commentVariableDeclaration)
                                    {
                                        bool dataModified = false;
                                        // The helper sets dataModified when writing the commented
                                        // declaration adds a line; regions from index rit on are
                                        // then moved down by one line.
                                        Utils.SaveDocumentSyntaxEditorHelper.WriteVariableDeclaration(this.localVariable, projectFile, editor, LocalVariableMethodBodyExpressionToken, ref dataModified);
                                        if (dataModified)
                                            Utils.SaveDocumentSyntaxEditorHelper.ShiftRegionLines(1, rit, regionList);
                                    }
                                    else
                                    {
                                        // Deleting the declaration text may leave a blank line;
                                        // deleting that line pulls the remaining regions up by
                                        // one.
                                        Utils.SaveDocumentSyntaxEditorHelper.DeleteLocalVariableText(this.localVariable, editor.Document);
                                        if (Utils.SaveDocumentSyntaxEditorHelper.IsLineBlank(editor, this.localVariable.Region.StartLine))
                                        {
                                            Utils.SaveDocumentSyntaxEditorHelper.DeleteLine(editor, this.localVariable.Region.StartLine);
                                            Utils.SaveDocumentSyntaxEditorHelper.ShiftRegionLines(-1, rit, regionList);
                                        }
                                    }
                                    declVarCommented = true;
                                }
                            }

                            if (method != null)
                            {
                                IRegion parameterRegion = GetInsertNewParameterIndex(method);

                                int textLength = 0;
                                // The helper writes the parameter into the declaration and returns
                                // the written length, which becomes the highlight width.
                                Utils.SaveDocumentSyntaxEditorHelper.BuildParameterText(method, this.localVariable, parameterRegion, projectFile, editor.Document,
                                        this.isOptional, this.localVariableInitExpressionString, out textLength);

                                // Highlight width equals the parameter text length. Example: start
                                // column 20 and a length of 11 give end column 31.
                                regionList[firstRegion].EndColumn = regionList[firstRegion].StartColumn + textLength;
                            }
                            else
                            {
                                // The inserted argument text moves any regions after it on the
                                // same line, so ShiftRegionsAfterInsert adjusts the entries from
                                // rit on.
                                Utils.SaveDocumentSyntaxEditorHelper.InsertTextAtPosition(editor.Document, param, firstRegionLine, firstRegionColumn);

                                Utils.SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(param, firstRegion, rit, regionList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Rewrites each argument slot with the original text of the slot newIndexes points to. The
        /// text comes from a snapshot read before any replacement, so already moved text never
        /// feeds a later copy.
        /// </summary>
        private void ReorderParametersIDE(IProjectFile projectFile, TextDocument textDocument, MemberRegionCollection memberRegions, ref bool saveCanceled)
        {
            string textDocumentContent = string.Empty;
            // Snapshot of the file content; region offsets index into it while line/column
            // positions address the live document.
            FileUtilityService.GetProjectItemContent(projectFile, out textDocumentContent);
            EnvDTE.TextPoint textPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                // The log entry for each member points at its first region.
                for (int rit = memberRegions.Count - 1; rit >= 0; rit--)
                {
                    RegionCollection regions = memberRegions[rit];
                    if (regions != null && regions.Count > 0)
                    {
                        EnvDTE.EditPoint editPoint = textPoint.CreateEditPoint();
                        editPoint.MoveToLineAndOffset(regions[0].StartLine, regions[0].StartColumn);
                        this.outputTextCollection.Add(new OutputViewItem("  Reordering parameters ...\n", projectFile, "  Reordering parameters in file '{0}' at line {1}, col {2} ...", editPoint));
                        int len = regions.Count;
                        // Slots are replaced from last to first, so changing the length of a later
                        // slot leaves the line/column positions of earlier slots valid. Example:
                        // regions a, b, c with newIndexes {2, 0, 1} give c, a, b.
                        for (int i = len - 1; i >= 0; i--)
                        {
                            IRegion region = regions[i];

                            // Slots beyond the length of newIndexes and sources outside the region
                            // list are left unchanged.
                            if (this.newIndexes.Length > i)
                            {
                                if (this.newIndexes[i] < len)
                                {
                                    IRegion region2 = regions[this.newIndexes[i]];

                                    int eofOffset = region.EndOffset;
                                    int sofOffset = region.StartOffset;
                                    int startLine = region.StartLine;
                                    int startColumn = region.StartColumn;
                                    int endLine = region.EndLine;
                                    int endColumn = region.EndColumn;

                                    // Copies the source slot's text from the snapshot using its
                                    // start and end offsets.
                                    string regionText = textDocumentContent.Substring(region2.StartOffset, region2.EndOffset - region2.StartOffset);

                                    // Replaces the whole of slot i, from its start to its end
                                    // line/column, with the copied text.
                                    Utils.SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, regionText, startLine, startColumn, endLine, endColumn, ref saveCanceled);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref textPoint);
            }
        }

        /// <summary>
        /// Preview version of the reorder. After each replacement it moves the end of the highlight
        /// by the change in text length, so the highlight still covers the argument list.
        /// Exceptions are logged and swallowed.
        /// </summary>
        public void ReorderParametersRunForPreview(ActiproSoftware.SyntaxEditor.SyntaxEditor editor, IProjectFile projectFile, RegionListDictionary regionList)
        {
            try
            {
                string textDocumentContent = string.Empty;
                // Reads the file content before any preview edit; region offsets index this
                // snapshot.
                FileUtilityService.GetProjectItemContent(projectFile, out textDocumentContent);
                MemberRegionCollection memberRegions = getProjectFileMemberRegions(projectFile);
                if (memberRegions != null && memberRegions.Count > 0)
                {
                    for (int rit = memberRegions.Count - 1; rit >= 0; rit--)
                    {
                        RegionCollection regions = memberRegions[rit];
                        if (regions != null && regions.Count > 0)
                        {
                            int len = regions.Count;
                            IRegion topRegion = regionList[regions[0]];
                            for (int i = len - 1; i >= 0; i--)
                            {
                                IRegion region = regions[i];

                                if (this.newIndexes.Length > i)
                                {
                                    if (this.newIndexes[i] < len)
                                    {
                                        IRegion region2 = regions[this.newIndexes[i]];

                                        int eofOffset = region.EndOffset;
                                        int sofOffset = region.StartOffset;
                                        int startLine = region.StartLine;
                                        int startColumn = region.StartColumn;
                                        int endLine = region.EndLine;
                                        int endColumn = region.EndColumn;

                                        // Takes the source slot's text from the snapshot, as in
                                        // the IDE version.
                                        string regionText = textDocumentContent.Substring(region2.StartOffset, region2.EndOffset - region2.StartOffset);

                                        Utils.SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(editor.Document, regionText, startLine, startColumn, endLine, endColumn);

                                        // Width of the text replaced on the slot's last line: for
                                        // a single-line slot the column span, for a multi-line
                                        // slot its end column.
                                        int lastSignleLineLineColumnEdit = 0;
                                        if (endLine > startLine)
                                            lastSignleLineLineColumnEdit = endColumn;
                                        else
                                            lastSignleLineLineColumnEdit = endColumn - startColumn;

                                        // Only the last slot ends the highlight. Example: slot
                                        // columns 10 to 13 (width 3) replaced by a 5-character
                                        // name gives end column 13 + 5 - 3 = 15. Earlier slots
                                        // pass the same delta to AdjustRegionEndColumns.
                                        if (i == len - 1)
                                        {
                                            regionList[regions[0]].EndLine = endLine;
                                            regionList[regions[0]].EndColumn = endColumn + regionText.Length - lastSignleLineLineColumnEdit;
                                        }
                                        else
                                            Utils.SaveDocumentSyntaxEditorHelper.AdjustRegionEndColumns(regions[regions.Count - 1].EndLine, regionText.Length - lastSignleLineLineColumnEdit,
                                                    i, regions, regionList);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Deletes the arguments or parameters listed in newIndexes, along with one separator for
        /// each. A middle item is cut from its start up to the next item's start, the last item
        /// from the previous item's end to its own end, and a sole item by its own extent.
        /// </summary>
        private void RemoveParametersIDE(IProjectFile projectFile, TextDocument textDocument, MemberRegionCollection memberRegions,
                ref bool saveCanceled)
        {
            EnvDTE.TextPoint textPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                // Members are edited from last to first so earlier members keep valid positions.
                for (int rit = memberRegions.Count - 1; rit >= 0; rit--)
                {
                    RegionCollection regions = memberRegions[rit];
                    if (regions != null && regions.Count > 0)
                    {
                        EnvDTE.EditPoint editPoint = textPoint.CreateEditPoint();
                        editPoint.MoveToLineAndOffset(regions[0].StartLine, regions[0].StartColumn);
                        this.outputTextCollection.Add(new OutputViewItem("  Removing parameter ...\n", projectFile, "  Removing parameter in file '{0}' at line {1}, col {2} ...", editPoint));
                        int len = regions.Count;
                        // Indexes are taken from the last entry back; with ascending indexes the
                        // items are deleted from right to left.
                        for (int removeIndex = this.newIndexes.Length - 1; removeIndex >= 0; removeIndex--)
                        {
                            int ni = this.newIndexes[removeIndex];
                            // len counts the items still present, so an index that is out of range
                            // is skipped.
                            if (ni < len)
                            {
                                IRegion region = regions[ni];

                                int deleteStartLine, deleteStartColumn;
                                int deleteEndLine, deleteEndColumn;

                                // Example: in "a, b, c", deleting index 1 cuts from the start of b
                                // to the start of c, leaving "a, c".
                                if (ni < len - 1)
                                {
                                    IRegion region2 = regions[ni + 1];

                                    int eofOffset = region.StartOffset;
                                    int sofOffset = region2.StartOffset;
                                    deleteStartLine = region.StartLine;
                                    deleteStartColumn = region.StartColumn;
                                    deleteEndLine = region2.StartLine;
                                    deleteEndColumn = region2.StartColumn;
                                }
                                else
                                {
                                    // Deleting the last item also removes the separator before it:
                                    // in "a, b" deleting index 1 cuts from the end of a to the end
                                    // of b. A sole item (index 0) is cut by its own extent.
                                    if (ni > 0)
                                    {
                                        IRegion region0 = regions[ni - 1];

                                        int eofOffset = region.EndOffset;
                                        int sofOffset = region0.EndOffset;
                                        deleteStartLine = region0.EndLine;
                                        deleteStartColumn = region0.EndColumn;
                                    }
                                    else
                                    {
                                        int eofOffset = region.EndOffset;
                                        int sofOffset = region.StartOffset;
                                        deleteStartLine = region.StartLine;
                                        deleteStartColumn = region.StartColumn;
                                    }

                                    deleteEndLine = region.EndLine;
                                    deleteEndColumn = region.EndColumn;
                                }

                                // Helper may set saveCanceled; Run rolls back when a
                                // SaveCanceledException reaches it.
                                Utils.SaveDocumentIDEHelperDecorator.DeleteTextInRegion(textDocument, deleteStartLine, deleteStartColumn, deleteEndLine, deleteEndColumn, ref saveCanceled);
                                // After a deletion one fewer item remains, so a lower index may
                                // now be the last. Example: removing {1, 2} from "a, b, c" first
                                // cuts ", c"; b is then last and ", b" is cut, leaving "a".
                                len--;
                            }
                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref textPoint);
            }
        }

        /// <summary>
        /// Preview version of the removal. It widens the highlight keyed by regions[0] to the end
        /// of the list, performs the same separator-aware deletions in the editor buffer, and
        /// shrinks the highlight after each one. Exceptions are logged and swallowed.
        /// </summary>
        public void RemoveParametersRunForPreview(ActiproSoftware.SyntaxEditor.SyntaxEditor editor, IProjectFile projectFile, RegionListDictionary regionList)
        {
            // Delete from internal buffer
            try
            {
                MemberRegionCollection memberRegions = getProjectFileMemberRegions(projectFile);
                if (memberRegions != null && memberRegions.Count > 0)
                {
                    for (int rit = memberRegions.Count - 1; rit >= 0; rit--)
                    {
                        RegionCollection regions = memberRegions[rit];
                        if (regions != null && regions.Count > 0)
                        {
                            // Before deleting, the highlight is stretched from its start to the
                            // end of the last region so that it covers the whole list.
                            regionList[regions[0]].EndLine = regions[regions.Count - 1].EndLine;
                            regionList[regions[0]].EndColumn = regions[regions.Count - 1].EndColumn;
                            int len = regions.Count;
                            // Uses the same reverse order and len bookkeeping as
                            // RemoveParametersIDE, so the deletion ranges match the IDE edit.
                            for (int removeIndex = this.newIndexes.Length - 1; removeIndex >= 0; removeIndex--)
                            {
                                int ni = this.newIndexes[removeIndex];
                                if (ni < len)
                                {
                                    IRegion region = regions[ni];

                                    int deleteStartLine, deleteStartColumn;
                                    int deleteEndLine, deleteEndColumn;

                                    if (ni < len - 1)
                                    {
                                        IRegion region2 = regions[ni + 1];

                                        int eofOffset = region.StartOffset;
                                        int sofOffset = region2.StartOffset;
                                        deleteStartLine = region.StartLine;
                                        deleteStartColumn = region.StartColumn;
                                        deleteEndLine = region2.StartLine;
                                        deleteEndColumn = region2.StartColumn;
                                    }
                                    else
                                    {
                                        if (ni > 0)
                                        {
                                            IRegion region0 = regions[ni - 1];

                                            int eofOffset = region.EndOffset;
                                            int sofOffset = region0.EndOffset;
                                            deleteStartLine = region0.EndLine;
                                            deleteStartColumn = region0.EndColumn;
                                        }
                                        else
                                        {
                                            int eofOffset = region.EndOffset;
                                            int sofOffset = region.StartOffset;
                                            deleteStartLine = region.StartLine;
                                            deleteStartColumn = region.StartColumn;
                                        }

                                        deleteEndLine = region.EndLine;
                                        deleteEndColumn = region.EndColumn;
                                    }

                                    Utils.SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(editor.Document, deleteStartLine, deleteStartColumn, deleteEndLine, deleteEndColumn);

                                    // A deletion ending on the highlight's end line narrows it by
                                    // the deleted column span; otherwise the end line moves up by
                                    // the number of lines deleted. Example: deleting columns 14 to
                                    // 17 on the end line moves the end column from 25 to 22.
                                    if (deleteEndLine == regionList[regions[0]].EndLine)
                                        regionList[regions[0]].EndColumn -= (deleteEndColumn - deleteStartColumn);
                                    else
                                        regionList[regions[0]].EndLine -= (deleteEndLine - deleteStartLine);
                                    len--;
                                }
                            }

                            // When every argument was removed the highlight has zero width; it is
                            // widened by one column on each side so it is not empty. Example:
                            // start and end at column 15 become 14 and 16.
                            if (regionList[regions[0]].StartLine == regionList[regions[0]].EndLine)
                                if (regionList[regions[0]].StartColumn == regionList[regions[0]].EndColumn)
                                {
                                    regionList[regions[0]].StartColumn -= 1;
                                    regionList[regions[0]].EndColumn += 1;
                                }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(ex);
            }
        }

        #endregion


        #region Private methods
        /// <summary>
        /// Picks the region and line/column where a new argument goes, from newParameterIndex: a
        /// negative index gives the first region's start, an index inside the list gives that
        /// region's start, and an index past the end gives the end of the last region.
        /// </summary>
        private void GetRegionPartFromRegionCollection(RegionCollection regions, out IRegion region, out int firstRegionLine, out int firstRegionColumn)
        {
            if (this.newParameterIndex < 0)
            {
                region = regions[0];
                firstRegionLine = region.StartLine;
                firstRegionColumn = region.StartColumn;
            }
            else if (this.newParameterIndex <= regions.Count - 1)
            {
                region = regions[this.newParameterIndex];
                firstRegionLine = region.StartLine;
                firstRegionColumn = region.StartColumn;
            }
            else if (this.newParameterIndex == 0 && regions.Count == 1)
            {
                region = regions[0];
                firstRegionLine = region.StartLine;
                firstRegionColumn = region.StartColumn;
            }
            else
            {
                // The last region is cloned before its start is moved to its end, so the region
                // stored in the collection is not changed. Example: last region from column 20 to
                // 25 yields a zero-width region at column 25.
                region = regions[regions.Count - 1].Clone();
                region.StartLine = region.EndLine;
                region.StartColumn = region.EndColumn;
                firstRegionLine = region.EndLine;
                firstRegionColumn = region.EndColumn;
            }
        }

        /// <summary>
        /// Returns the member regions of the first entry whose file matches projectFile, or null
        /// when nothing matches or the collection is empty; preview callers treat null as nothing
        /// to do.
        /// </summary>
        private MemberRegionCollection getProjectFileMemberRegions(IProjectFile projectFile)
        {
            if (this.projectFileMemberRegions != null && this.projectFileMemberRegions.Count > 0)
            {
                for (int fit = 0, fend = this.projectFileMemberRegions.Count; fit < fend; fit++)
                {
                    ProjectFileMemberRegions projectFileMemberRegions = this.projectFileMemberRegions[fit];
                    if (FileUtility.IsPathFileFromActiveProject(projectFile, projectFileMemberRegions.ProjectFile))
                    {
                        return projectFileMemberRegions.MemberRegions;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the region a new parameter is placed next to. A method without parameters gives
        /// its empty parameter-list region; otherwise the last parameter when isOptional is set and
        /// the first one when it is not.
        /// </summary>
        private IRegion GetInsertNewParameterIndex(IMethod method)
        {
            // Get the declaration region
            if (method.Parameters.Count == 0)
                return method.ParameterRegion;
            if (this.isOptional)
                return method.Parameters[method.Parameters.Count - 1].Region;
            else
                return method.Parameters[0].Region;
        }

        /// <summary>
        /// Drops references and empties the log collection; nothing happens when disposing is
        /// false, and base.Dispose is then not called either.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                this.newIndexes = null;
                this.localVariable = null;
                this.localVariableRegion = null;
                this.projectFile = null;
                this.operation = HistoryItemOperation.Unknown;
                this.ambienceAddInService = null;
                this.fileUtilityService = null;
                this.outputService = null;
                this.projectFileMemberRegions = null;
                // Clears the shared log collection before dropping it, so a repeated Dispose finds
                // it null and skips this step.
                if (null != this.outputTextCollection)
                {
                    this.outputTextCollection.Clear();
                    this.outputTextCollection = null;
                }
            }
        }
        #endregion
        /// <summary>
        /// Marker text handed to InsertVariableComment and WriteVariableDeclaration when the
        /// declaration is commented out instead of deleted.
        /// </summary>
        private const string LocalVariableMethodBodyExpressionToken = " PROMOTE TO PARAMETER BY CODEIT.ONCE";
    }
}
