/*
 * Converts a property into a getter method, a setter method or both, and rewrites each recorded
 * reference to it, either in editor documents open in the IDE or in a preview document. The
 * constructor fixes the two method names from the supplied methods or from suggested unique names.
 * Run backs up the files, walks each file's sorted regions from last to first and, through the
 * ambience service, turns reads into getter calls, assignment targets into setter calls and the
 * property declaration into generated method code. RunForPreview makes the same edits on a
 * SyntaxEditor Document and keeps a RegionListDictionary in step after each edit. Both paths share
 * the region-to-identifier table, the method names and CreateMethodsCodeForProperty. The static
 * helpers climb the expression tree to find out whether a reference is the target of an
 * assignment.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using ActiproSoftware.SyntaxEditor;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Refactoring.Utils;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;
using Document = ActiproSoftware.SyntaxEditor.Document;

namespace TalreLio.Refactoring.Commands
{
    #region Classes

    /// <summary>
    /// Holds one property conversion: the property, its optional target methods, the per-file
    /// sorted regions to rewrite, and a table from each region to the identifier found there.
    /// Output lines produced while editing are gathered in outputStringCollection and flushed to
    /// the output view once the files are processed.
    /// </summary>
    public sealed class SavePropertyToMethodCommand : AbstractCommand
    {
        /// <summary>
        /// Name used both for getter calls and for the generated getter; set in the constructor and
        /// not reassigned afterwards.
        /// </summary>
        private string getMethodName = string.Empty;
        /// <summary>
        /// Name used for setter calls and the generated setter, and also for reads when there is no
        /// getter.
        /// </summary>
        private string setMethodName = string.Empty;
        /// <summary>
        /// Per-file region lists, read by index; when null, Run and RunForPreview make no edits.
        /// </summary>
        private ProjectFileSortedRegionsDictionary projectFileIdentifierList;
        /// <summary>
        /// Maps an IRegion from the lists above to the IIdentifier at that spot; a region that is
        /// not a key is treated as having no identifier.
        /// </summary>
        private Hashtable memberIdentifierTable;
        /// <summary>
        /// Getter to generate; when null, plain reads are rewritten to the setter name instead.
        /// </summary>
        private IMethod getMethod;
        private IMethod setMethod;
        private IProperty property;
        /// <summary>
        /// File that holds the property declaration; this is the file Run hands to the backup
        /// service.
        /// </summary>
        private IProjectFile projectFile;
        private IAmbienceAddInService ambienceService;
        private OutputViewService outputViewService;
        /// <summary>
        /// Short output lines queued in PrepareOutputText form during Run and written together at
        /// the end of a successful run.
        /// </summary>
        private StringCollection outputStringCollection = new StringCollection();

        /// <summary>
        /// Reads the file from the property, so property must not be null, while getMethod and
        /// setMethod may be null. Each missing method falls back to a suggested unique accessor
        /// name, so both names are set even when only one method will be created.
        /// </summary>
        public SavePropertyToMethodCommand(IMethod getMethod, IMethod setMethod, IProperty property,
            ProjectFileSortedRegionsDictionary projectFileIdentifierList, Hashtable memberIdentifierTable)
        {
            this.getMethod = getMethod;
            this.setMethod = setMethod;
            this.property = property;
            projectFile = property.ProjectFile;
            this.projectFileIdentifierList = projectFileIdentifierList;
            this.memberIdentifierTable = memberIdentifierTable;

            // These two services are fetched once here and used by every edit; Run fetches its
            // other services each time it runs.
            ambienceService = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            outputViewService = (OutputViewService) ServiceManager.Services.GetService(typeof(OutputViewService));

            // initializes names of get and set methods
            if (getMethod != null)
            {
                getMethodName = getMethod.Name;
            }
            else
            {
                getMethodName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForGetAccessor(property);
            }

            if (setMethod != null)
            {
                setMethodName = setMethod.Name;
            }
            else
            {
                setMethodName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForSetAccessor(property);
            }
        }

        /// <summary>
        /// Applies the conversion to the open editor documents, one file at a time in list order.
        /// After the backup everything runs in one try: a SaveCanceledException or any other
        /// exception stops the remaining files and calls UndoAndPop with savedFile. A
        /// ParserException raised inside a single file is only logged, and the loop goes on with
        /// the next file.
        /// </summary>
        public override void Run()
        {
            outputViewService.Clear();
            outputViewService.AddRow("\n  ------ Property To Method operation started: ------\n\n");

            // The backup is taken before any edit, so the UndoAndPop calls in both catch blocks
            // have a state to return to.
            IBackupService backupService = (IBackupService) ServiceManager.Services.GetService(typeof(IBackupService));
            backupService.Backup(projectFile, projectFileIdentifierList,
                HistoryItemOperation.SavePropertyToMethod);

            IParserService parser = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
            IAmbienceAddInService ambience =
                (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            IUndoContextService undoContext =
                (IUndoContextService) ServiceManager.Services.GetService(typeof(IUndoContextService));

            // textDocument is reused for each file and released in the inner finally, so its COM
            // reference is dropped before the next file is opened.
            TextDocument textDocument = null;
            // Becomes true in AddRemoveRegionsText the first time it changes text, and is passed
            // to UndoAndPop if the run fails.
            bool savedFile = false;

            try
            {
                if (projectFileIdentifierList != null)
                {
                    for (int i = 0, projectFileIdentifierListCount = projectFileIdentifierList.Count; i < projectFileIdentifierListCount; i++)
                    {
                        ProjectFileSortedRegions projectFileSortedRegions = projectFileIdentifierList[i];
                        // This local shadows the field: it is the file of the current entry, not
                        // the file that holds the property.
                        IProjectFile projectFile = projectFileSortedRegions.ProjectFile;
                        RegionCollection regionCollection = projectFileSortedRegions.SortedRegions;

                        if (regionCollection != null)
                        {
                            // A file with a null or empty region collection is skipped without
                            // asking for its document.
                            if (regionCollection.Count > 0)
                            {
                                try
                                {
                                    // update all references of invocations to use methods
                                    textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
                                    // Only a file open as a TextDocument is edited; when the
                                    // helper returns null the file is left untouched and is not
                                    // added to the undo context.
                                    if (textDocument != null)
                                    {
                                        AddRemoveRegionsText(projectFile, textDocument, regionCollection, ref savedFile);
                                        // The file is registered with the undo context and
                                        // reparsed only after its regions have been rewritten, so
                                        // the new parse sees the methods and calls.
                                        undoContext.AddFile(projectFile);
                                        IParseInformation parseInformation = parser.ParseFile(projectFile);
                                    }
                                }
                                catch (ParserException exc)
                                {
                                    // A parse failure affects this file only: it is logged and the
                                    // loop continues with the next file.
                                    IHandledExceptionService handledExceptionService =
                                        (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                                    handledExceptionService.LogExceptionHandler(exc);
                                }
                                finally
                                {
                                    MemoryUtil.ReleaseComObject(ref textDocument);
                                }
                            }
                        }
                    }
                }

                // The queued lines reach the output view only after the loop has finished, so a
                // run that throws never writes them.
                outputViewService.FlushOutputText(outputStringCollection);
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Property To Method operation was done successfully.\n");
                outputViewService.ActivateOutputPanes(true);
            }
            catch (SaveCanceledException exc)
            {
                ((IMessageService) ServiceManager.Services.GetService(typeof(IMessageService))).ShowExclamation(exc.
                    Message, TalreLio.Core.Constants.ApplicationName);

                // A cancelled save is reported as a warning, while any other exception below is
                // logged as an error; both paths roll back in the same way.
                outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  warning: {0}\n",
                    exc.Message));

                backupService.UndoAndPop(savedFile);
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Property To Method operation failed\n");
                outputViewService.ActivateOutputPanes(false);
            }
            catch (Exception exc)
            {
                ((IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService)))
                    .
                    LogExceptionHandler(exc);

                outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n",
                    exc.Message));

                backupService.UndoAndPop(savedFile);
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Property To Method operation failed\n");
                outputViewService.ActivateOutputPanes(false);
            }
        }

        /// <summary>
        /// Rewrites one file's regions in a SyntaxEditor Document instead of the IDE buffer, so the
        /// result can be shown before Run. Replacing text moves the positions that follow, so after
        /// each edit the helper calls adjust the regions in regionList after index j; regionList is
        /// indexed by the same IRegion objects that key memberIdentifierTable. Any exception is
        /// logged and swallowed, which can leave the document partly edited.
        /// </summary>
        public void RunForPreview(Document document, IProjectFile projectFile,
            RegionListDictionary regionList)
        {
            try
            {
                // update all references of invocations to use methods
                RegionCollection regionCollection = null;
                if (projectFileIdentifierList != null)
                {
                    for (int i = 0, projectFileIdentifierListCount = projectFileIdentifierList.Count;
                         i < projectFileIdentifierListCount; i++)
                    {
                        ProjectFileSortedRegions projectFileSortedRegions = projectFileIdentifierList[i];
                        // The file's entry is found by reference identity, not by path; when no
                        // entry matches, regionCollection stays null and nothing is edited.
                        if (ReferenceEquals(projectFile, projectFileSortedRegions.ProjectFile))
                        {
                            regionCollection = projectFileSortedRegions.SortedRegions;
                            break;
                        }
                    }
                }

                bool isProperltyFromCurrentFile = ReferenceEquals(projectFile, this.projectFile);

                IRegion propertyIdentifierRegion = property.DeclarationIdentifier.Region;

                if (regionCollection != null)
                {
                    if (regionCollection.Count > 0)
                    {
                        // Walking from the last region backwards means that, with the collection
                        // ordered by position, an edit does not move the text of the regions still
                        // to be processed.
                        for (int j = regionCollection.Count - 1; j >= 0; j--)
                        {
                            IRegion region = regionCollection[j];
                            if (region != null)
                            {
                                // If the region has no identifier in the table, newText stays
                                // empty and the replacement at the bottom of the loop deletes the
                                // region's text.
                                string newText = string.Empty;
                                IIdentifier identifier = null;
                                if (memberIdentifierTable.Contains(region))
                                {
                                    identifier = (IIdentifier)memberIdentifierTable[region];
                                }

                                if (identifier != null)
                                {
                                    // An identifier of type Get whose parent is a property is
                                    // handled as that property's declaration: it is rewritten into
                                    // method code rather than into a call, and the loop skips the
                                    // replacement at the bottom.
                                    if (identifier.Parent is IProperty && identifier.Type == IdentifierType.Get)
                                    {
                                        IProperty prop = null;
                                        IMethod getMethod = null, setMethod = null;
                                        // The command's own property reuses the methods given to
                                        // the constructor; any other property gets virtual methods
                                        // built from its own signature but named with this
                                        // command's getter and setter names.
                                        if (ReferenceEquals(identifier.Parent, property))
                                        {
                                            prop = property;
                                            getMethod = this.getMethod;
                                            setMethod = this.setMethod;
                                        }
                                        else
                                        {
                                            prop = identifier.Parent as IProperty;
                                            SavePropertyToMethodCommand.CreateMethodsFromProperty(prop,
                                                this.getMethodName, this.setMethodName, out getMethod,
                                                out setMethod);
                                        }

                                        AddRemoveRegionsText(document, prop, getMethod, setMethod, region,
                                            j, regionList);

                                        continue;
                                    }

                                    // A non-null result means the identifier is the target of an
                                    // assignment, so the reference becomes a setter call, but only
                                    // when a setter exists; otherwise it is rewritten as a getter
                                    // call.
                                    IExpression memberReferenceExpression = GetMemberReferenceExpression(identifier);
                                    if (memberReferenceExpression != null && this.setMethod != null)
                                    {
                                        newText = setMethodName;

                                        IRegion varReferenceRegion = null;
                                        IRegion assignedValueRegion = null;

                                        // in Visual Basic .NET regions of assignment and getting value are joined
                                        // so we have to calculate them again based on partial region
                                        if (memberReferenceExpression.ExpressionType == ExpressionType.Assignment)
                                        {
                                            // Only an assignment with at least a target and a
                                            // value yields both regions; otherwise the reference
                                            // is just renamed to the setter name and the value is
                                            // not moved.
                                            if (memberReferenceExpression.InnerExpressions != null)
                                            {
                                                if (memberReferenceExpression.InnerExpressions.Count > 1)
                                                {
                                                    varReferenceRegion = memberReferenceExpression.InnerExpressions[0].Region;
                                                    assignedValueRegion = memberReferenceExpression.InnerExpressions[1].Region;
                                                }
                                            }
                                        }

                                        if (varReferenceRegion != null && assignedValueRegion != null)
                                        {
                                            // The assigned value is read from the project file's
                                            // IDE text, not from the preview document, using the
                                            // value region recorded by the parser.
                                            string newVal = FileUtilityService.GetProjectItemIDERegionContent(projectFile,
                                                assignedValueRegion);

                                            // Removes everything from the end of the assignment
                                            // target to the end of the value, for example " = 5"
                                            // in "Count = 5".
                                            SaveDocumentSyntaxEditorHelper.
                                                DeleteTextInRegion(document, varReferenceRegion.EndLine,
                                                varReferenceRegion.EndColumn, assignedValueRegion.EndLine,
                                                assignedValueRegion.EndColumn);

                                            // Regions after j have their lines shifted by the
                                            // number of lines the target spans beyond its first.
                                            SaveDocumentSyntaxEditorHelper.
                                                ShiftRegionLines(varReferenceRegion.EndLine - varReferenceRegion.StartLine, j, regionList);

                                            // Column change for the target's end line: the end
                                            // column minus 1 when the target spans lines,
                                            // otherwise its width; for example a one-line target
                                            // from column 5 to 10 gives -5.
                                            int deltaColumn = 0;
                                            if (varReferenceRegion.EndLine - varReferenceRegion.StartLine > 0)
                                            {
                                                deltaColumn = -(varReferenceRegion.EndColumn - 1);
                                            }
                                            else
                                            {
                                                deltaColumn = -(varReferenceRegion.EndColumn - varReferenceRegion.StartColumn);
                                            }

                                            SaveDocumentSyntaxEditorHelper.
                                                UpdateIdentifierColumn(varReferenceRegion.EndLine, deltaColumn, region,
                                                    j, regionList);

                                            // A blank value inserts nothing, which leaves only the
                                            // rename of the target.
                                            if (newVal.Trim().Length > 0)
                                            {
                                                SaveDocumentSyntaxEditorHelper.
                                                    InsertTextAtPosition(document, "(" + newVal + ")",
                                                    varReferenceRegion.StartLine, varReferenceRegion.StartColumn);
                                            }
                                        }
                                    }
                                    else if (this.getMethod != null)
                                    {
                                        // A plain read becomes a call with an empty argument list,
                                        // for example GetCount() when the getter is named
                                        // GetCount.
                                        newText = getMethodName + "()";
                                    }
                                    else
                                    {
                                        // With no getter the setter name is used here, also
                                        // followed by ().
                                        newText = setMethodName + "()";
                                    }
                                }

                                // This runs for each non-null region, whether or not it had an
                                // identifier; afterwards the helper updates the regions after j
                                // for the new text.
                                SaveDocumentSyntaxEditorHelper.
                                    ReplaceTextInRegion(document, newText, region.StartLine, region.StartColumn,
                                    region.EndLine, region.EndColumn);

                                SaveDocumentSyntaxEditorHelper.
                                    ShiftRegionsAfterInsert(newText, region, j, regionList);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService)))
                    .LogExceptionHandler(exc);
            }
        }

        #region Method Implements Property

        /// <summary>
        /// Rewrites one file's regions in an open EnvDTE TextDocument through the ambience service,
        /// using two edit points that are moved onto each region in turn. It follows the same cases
        /// as RunForPreview but keeps no region list: each edit uses positions the parser recorded,
        /// so it depends on the backward walk and on the column correction for assignments below.
        /// Each rewritten reference is written to the output task list at once and also queued in
        /// outputStringCollection for the final flush.
        /// </summary>
        private void AddRemoveRegionsText(IProjectFile projectFile, TextDocument textDocument,
            RegionCollection regions, ref bool savedFile)
        {
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;

            try
            {
                // Both edit points start at the document's start and are moved with
                // MoveToLineAndOffset before each use; all three COM objects are released in
                // finally.
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();

                int regionCount = regions.Count;

                // iterate backward to reduce recalculation updates
                for (int j = regionCount - 1; j >= 0; j--)
                {
                    IRegion region = regions[j];
                    if (region != null)
                    {
                        int addedRowsCount = 0;

                        string newText = string.Empty;
                        IIdentifier identifier = null;
                        if (memberIdentifierTable.Contains(region))
                        {
                            identifier = (IIdentifier)memberIdentifierTable[region];
                        }

                        if (identifier != null)
                        {
                            // As in RunForPreview, a Get identifier under a property triggers the
                            // declaration rewrite, which writes its own output rows, so no
                            // 'Replaced' row is written for it.
                            if (identifier.Parent is IProperty && identifier.Type == IdentifierType.Get)
                            {
                                IProperty prop = null;
                                IMethod getMethod = null, setMethod = null;
                                if (ReferenceEquals(identifier.Parent, property))
                                {
                                    prop = property;
                                    getMethod = this.getMethod;
                                    setMethod = this.setMethod;
                                }
                                else
                                {
                                    prop = identifier.Parent as IProperty;
                                    SavePropertyToMethodCommand.CreateMethodsFromProperty(prop, this.getMethodName,
                                        this.setMethodName, out getMethod, out setMethod);
                                }

                                // When the identifier belongs to another property, that property's
                                // declaration is rewritten with methods that carry this command's
                                // names.
                                int addedText = AddRemoveRegionsText(projectFile, prop, getMethod, setMethod, textDocument,
                                    ref savedFile);

                                continue;
                            }

                            IExpression memberReferenceExpression = GetMemberReferenceExpression(identifier);
                            if (memberReferenceExpression != null)
                            {
                                // In Visual Basic, a variable reference whose enclosing member is
                                // a property named like the one being converted (compared
                                // case-insensitively, as Visual Basic names are) is turned into
                                // the getter name without parentheses, and no output row is
                                // written for it.
                                if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                                {
                                    IExpression variableExpression = identifier.Parent as IExpression;

                                    if (variableExpression != null)
                                    {
                                        if (variableExpression.ExpressionType == ExpressionType.Variable)
                                        {
                                            IMember parentMember = memberReferenceExpression.ParentMember;

                                            if (parentMember != null && parentMember is IProperty)
                                            {
                                                if (string.Compare(parentMember.Name, property.Name,
                                                    StringComparison.OrdinalIgnoreCase) == 0)
                                                {
                                                    // The identifier's own region is replaced here, not
                                                    // the region from the list, before the loop moves
                                                    // on.
                                                    startPoint.MoveToLineAndOffset(
                                                        identifier.Region.StartLine,
                                                        identifier.Region.StartColumn);

                                                    endPoint.MoveToLineAndOffset(
                                                        identifier.Region.EndLine,
                                                        identifier.Region.EndColumn);

                                                    ambienceService.DeleteRegionInTextDocument(startPoint, endPoint);

                                                    ambienceService.InsertTextInTextDocument(startPoint, getMethodName);

                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Any other assignment target is renamed to the setter name, and
                                // the value is moved into parentheses after it below.
                                newText = setMethodName;

                                IRegion varReferenceRegion = null;
                                IRegion assignedValueRegion = null;

                                // in Visual Basic .NET regions of assignment and getting value are joined
                                // so we have to calculate them again based on partial region
                                if (memberReferenceExpression.ExpressionType == ExpressionType.Assignment)
                                {
                                    if (memberReferenceExpression.InnerExpressions != null)
                                    {
                                        if (memberReferenceExpression.InnerExpressions.Count > 1)
                                        {
                                            varReferenceRegion = memberReferenceExpression.InnerExpressions[0].Region;
                                            assignedValueRegion = memberReferenceExpression.InnerExpressions[1].Region;
                                            // Because the walk runs backward, later regions on the
                                            // same line have already been rewritten, so the
                                            // value's recorded end column is out of date. Each
                                            // such region adds the getter name's length minus the
                                            // property name's length plus 2 for "()", for example
                                            // 8 - 5 + 2 = 5 columns for property Count and getter
                                            // GetCount. The correction assumes each of those
                                            // regions became a getter call.
                                            int m = j;
                                            while (m < regionCount - 1 && regions[m + 1].StartLine == region.StartLine)
                                            {
                                                assignedValueRegion.EndColumn +=
                                                    getMethodName.Length - this.property.Name.Length +
                                                    "()".Length;
                                                m++;
                                            }
                                        }
                                    }
                                }

                                if (varReferenceRegion != null && assignedValueRegion != null)
                                {
                                    // The value is read with the corrected end column, so it
                                    // covers the value as the line now stands.
                                    string newVal = FileUtilityService.GetProjectItemIDERegionContent(projectFile,
                                        assignedValueRegion);

                                    // The span from the end of the target to the end of the value
                                    // is replaced by the value in parentheses; this span lies
                                    // after the identifier, so the identifier's recorded region is
                                    // still valid for the rename at the bottom of the loop.
                                    startPoint.MoveToLineAndOffset(varReferenceRegion.EndLine,
                                        varReferenceRegion.EndColumn);

                                    endPoint.MoveToLineAndOffset(assignedValueRegion.EndLine,
                                        assignedValueRegion.EndColumn);

                                    ambienceService.DeleteRegionInTextDocument(startPoint, endPoint);

                                    ambienceService.InsertTextInTextDocument(startPoint, "(" + newVal + ")");
                                }
                            }
                            else
                            {
                                // A reference that is not an assignment target becomes the getter
                                // name, or the setter name when there is no getter.
                                if (this.getMethod != null)
                                {
                                    newText = getMethodName;
                                }
                                else
                                {
                                    newText = setMethodName;
                                }

                                // Empty parentheses are added only for a property without declared
                                // parameters; with parameters nothing is appended and the text
                                // after the region is left as written.
                                if (property.DeclarationParameters == null ||
                                    property.DeclarationParameters.Count == 0)
                                {
                                    if (this.getMethod != null)
                                    {
                                        newText = newText + "()";
                                    }
                                    else
                                    {
                                        newText = newText + "()";
                                    }
                                }
                            }
                        }

                        // str is the short line queued for the final flush and str1 the longer
                        // line written at once with file, line and column; both report newText, so
                        // the method name includes any "()".
                        string str = string.Format(CultureInfo.CurrentCulture,
                            "  Replaced property '{0}' access with method '{1}' invocation ...\n", property.Name, newText);

                        string str1 = string.Format(CultureInfo.CurrentCulture,
                            "  Replaced property '{0}' access with method '{1}' invocation in file '{2}' " +
                            "at line {3}, col {4} ...", property.Name, newText, projectFile.FullName,
                            (region.StartLine + addedRowsCount), region.StartColumn);

                        outputStringCollection.Add(OutputViewService.PrepareOutputText(str, projectFile.FullName,
                            (region.StartLine + addedRowsCount), region.StartColumn));
                        outputViewService.AddRowWithForceTaskList(str1, projectFile.FullName,
                            (region.StartLine + addedRowsCount));

                        // The general rename: delete the region's text, then insert newText at the
                        // same start point.
                        startPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);

                        endPoint.MoveToLineAndOffset(region.EndLine, region.EndColumn);

                        ambienceService.DeleteRegionInTextDocument(startPoint, endPoint);

                        // savedFile is set between the delete and the insert, so it is already
                        // true if the insert fails.
                        if (!savedFile)
                        {
                            savedFile = true;
                        }

                        ambienceService.InsertTextInTextDocument(startPoint, newText);
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref startPoint);
                MemoryUtil.ReleaseComObject(ref endPoint);
                MemoryUtil.ReleaseComObject(ref textPoint);
            }
        }

        /// <summary>
        /// Replaces a property declaration with generated methods in the IDE document: it inserts
        /// the new code right after the property's end, deletes from column 1 of the declaration
        /// identifier's line through the property's old end, then formats the range that covers the
        /// new code. Inserting first, after the property, leaves the coordinates of the declaration
        /// valid for the deletion that follows. It returns the row offset that
        /// CreateMethodsCodeForProperty computed, which is also used here for the setter's output
        /// line.
        /// </summary>
        private int AddRemoveRegionsText(IProjectFile projectFile, IProperty property, IMethod getMethod,
            IMethod setMethod, TextDocument textDocument, ref bool savedFile)
        {
            int addedRowsCount = 0;

            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;

            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();

                // The old end of the property is captured before any edit, since the insertion
                // below is placed at exactly this position.
                int oldEndLine = property.Region.EndLine;
                int oldEndCol = property.Region.EndColumn;

                // The TextDocument is passed so that the C# getter region can be widened with an
                // edit point while the code is built.
                string newCode = CreateMethodsCodeForProperty(textDocument, string.Empty, projectFile,
                    property, getMethod, setMethod, out addedRowsCount);

                if (getMethod != null)
                {
                    string str1 = string.Format(CultureInfo.CurrentCulture,
                        "  Inserted new method '{0}' ...\n", getMethodName);

                    // The getter is reported at the property's first line, column 1.
                    string str = string.Format(CultureInfo.CurrentCulture,
                        "  Inserted new method '{0}' in file '{1}' at line {2} ...", getMethodName,
                        projectFile.FullName, property.Region.StartLine, 1);

                    outputStringCollection.Add(OutputViewService.PrepareOutputText(str1, projectFile.FullName,
                        property.Region.StartLine, 1));
                    outputViewService.AddRowWithForceTaskList(str, projectFile.FullName,
                        property.Region.StartLine);
                }

                if (setMethod != null)
                {
                    string str1 = string.Format(CultureInfo.CurrentCulture,
                        "  Inserted new method '{0}' ...\n", setMethodName);

                    // The setter is reported addedRowsCount lines below the property's first line,
                    // the offset computed from the text that precedes the setter.
                    string str = string.Format(CultureInfo.CurrentCulture,
                        "  Inserted new method '{0}' in file '{1}' at line {2} ...", setMethodName, projectFile.FullName,
                        (property.Region.StartLine + addedRowsCount), 1);

                    outputStringCollection.Add(OutputViewService.PrepareOutputText(str1, projectFile.FullName,
                        (property.Region.StartLine + addedRowsCount), 1));
                    outputViewService.AddRowWithForceTaskList(str, projectFile.FullName,
                        (property.Region.StartLine + addedRowsCount));
                }

                startPoint.MoveToLineAndOffset(oldEndLine, oldEndCol);

                endPoint.MoveToLineAndOffset(oldEndLine, oldEndCol);

                if (!savedFile)
                {
                    savedFile = true;
                }

                // The code goes in at endPoint, while startPoint stays at the property's old end
                // for the measurement below.
                ambienceService.InsertTextInTextDocument(endPoint, newCode);

                // formattedTokenLength is the character distance between the start of startPoint's
                // line and endPoint after the insert; it is used below to move endPoint forward
                // once the declaration has been deleted.
                startPoint.StartOfLine();

                int formattedTokenLength = endPoint.AbsoluteCharOffset - startPoint.AbsoluteCharOffset;

                int column = 0;
                // From here oldEndLine holds the declaration identifier's line, oldEndCol the
                // property's end line and oldEndLine1 the property's end column.
                oldEndLine = property.DeclarationIdentifier.Region.Clone().StartLine;
                column = 1;
                oldEndCol = property.Region.EndLine;
                int oldEndLine1 = property.Region.EndColumn;

                startPoint.MoveToLineAndOffset(oldEndLine, column);

                endPoint.MoveToLineAndOffset(oldEndCol, oldEndLine1);

                // Deletes the old declaration from column 1 of the identifier's line to the
                // property's end.
                ambienceService.DeleteRegionInTextDocument(startPoint, endPoint);

                // endPoint is moved forward by formattedTokenLength characters and then to the end
                // of that line, so the range handed to FormatRegionInTextDocument starts at the
                // identifier's line and extends over the inserted code.
                endPoint.CharRight(formattedTokenLength);

                endPoint.EndOfLine();

                ambienceService.FormatRegionInTextDocument(startPoint, endPoint);
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref startPoint);
                MemoryUtil.ReleaseComObject(ref endPoint);
                MemoryUtil.ReleaseComObject(ref textPoint);
            }

            return addedRowsCount;
        }

        /// <summary>
        /// Preview counterpart of the declaration rewrite on a SyntaxEditor Document. The
        /// indentation is the text before the property's start column on its first line, so a
        /// property starting at column 9 yields the first 8 characters of that line. After the code
        /// is inserted at the property's end and the old declaration deleted, the region at j is
        /// resized to cover the new code and the regions after j are shifted by the net line
        /// change.
        /// </summary>
        private void AddRemoveRegionsText(Document document, IProperty property,
            IMethod getMethod, IMethod setMethod, IRegion region, int j,
            RegionListDictionary regionList)
        {
            // Position is zero-based, hence StartLine - 1; GetText then takes StartColumn - 1
            // characters from the start of that line.
            Position linePosition = new Position(property.Region.StartLine - 1, 0);
            int offset = document.ConvertPositionToOffset(linePosition);
            string curNameSpaceIndend = document.GetText(offset, property.Region.StartColumn - 1);

            int addedRowsCount = 0;
            // A null TextDocument makes CreateMethodsCodeForProperty read the accessor regions
            // exactly as recorded.
            string newCode = CreateMethodsCodeForProperty(null, curNameSpaceIndend, property.ProjectFile,
                property, getMethod, setMethod, out addedRowsCount);

            // Lines added by the new code: its newline count less 2.
            int addedRows = SaveDocumentSyntaxEditorHelper.CountNewLines(newCode) - 2;

            SaveDocumentSyntaxEditorHelper.InsertTextAtPosition(document, newCode,
                property.Region.EndLine, property.Region.EndColumn);

            // The deleted span is built from a clone, so the property's recorded regions are not
            // changed by these assignments.
            IRegion propertyRegion = property.DeclarationIdentifier.Region.Clone();
            propertyRegion.StartColumn = 1;
            propertyRegion.EndLine = property.Region.EndLine;
            propertyRegion.EndColumn = property.Region.EndColumn;

            // The deletion runs from column 1 of the identifier's line to column 1 two lines below
            // the property's old end line.
            SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(document, propertyRegion.StartLine,
                propertyRegion.StartColumn, propertyRegion.EndLine + 2, 1);

            // update property identifier & next regions rows and columns
            regionList[region].StartLine = property.Region.StartLine;
            regionList[region].StartColumn = 1;
            regionList[region].EndLine = property.Region.StartLine + addedRows + 1;
            regionList[region].EndColumn = 1;

            addedRows = addedRows - (propertyRegion.EndLine - propertyRegion.StartLine);

            SaveDocumentSyntaxEditorHelper.
                ShiftRegionLines(addedRows, j, regionList);
        }

        /// <summary>
        /// Builds the source text that replaces a property: an optional backing field, then the
        /// getter, then the setter, each produced by the ambience's ConvertToMethod from an
        /// accessor body. With a TextDocument (the IDE path) an edit point is used to widen the C#
        /// getter region to the end of its line; the preview passes null and the regions are read
        /// as recorded. addedRowsCount receives the newline count of the text up to and including
        /// the getter plus 2 for C# or 1 otherwise, and stays 0 when there is no getter.
        /// </summary>
        private string CreateMethodsCodeForProperty(TextDocument textDocument, string currentNameSpaceIndent,
            IProjectFile projectFile, IProperty property, IMethod getMethod, IMethod setMethod, out int addedRowsCount)
        {
            addedRowsCount = 0;

            string newCode = string.Empty;

            TextPoint textPoint = null;
            EditPoint startPoint = null;

            try
            {
                if (textDocument != null)
                {
                    textPoint = textDocument.StartPoint;
                    startPoint = textPoint.CreateEditPoint();
                }

                // The ambience chosen for the file decides the syntax of the field type and of the
                // generated methods.
                AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);

                // A backing field is generated only for C#, and only when a method is requested
                // for an accessor whose block is null.
                bool generateBackingField = projectFile.Project.Language == ProjectLanguage.CSharp &&
                    ((getMethod != null && property.GetBlock == null) ||
                    (setMethod != null && property.SetBlock == null));

                string backingFieldName = string.Empty;

                if (generateBackingField)
                {
                    // Field name: "__" plus the property name with its first character lowered,
                    // for example Count gives __count.
                    StringBuilder fieldName = new StringBuilder(property.Name);
                    fieldName[0] = char.ToLower(fieldName[0]);
                    backingFieldName = "__" + fieldName.ToString();

                    // The field type is the property's return type written in the current
                    // ambience's syntax.
                    string fieldType = ambience.Convert(property.ReturnType, property.Unit);

                    if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        newCode = string.Format(CultureInfo.InvariantCulture, "private {0} {1};{2}", fieldType,
                            backingFieldName, Environment.NewLine + Environment.NewLine);
                    }
                    else if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                    {
                        newCode = string.Format(CultureInfo.InvariantCulture, "Private {1} As {0}{2}", fieldType,
                            backingFieldName, Environment.NewLine + Environment.NewLine);
                    }
                }

                // this part is for get/set methods
                if (getMethod != null)
                {
                    string codeText = string.Empty;

                    // Without a get block the body stays empty, unless the C# backing field
                    // supplies "return <field>;" below.
                    if (property.GetBlock != null)
                    {
                        IRegion getRegion = property.GetBlock.Region.Clone();

                        // In C# with an edit point, a get block that ends before the property's
                        // last line is widened to the end of its own line before it is read.
                        if (projectFile.Project.Language == ProjectLanguage.CSharp && startPoint != null)
                        {
                            startPoint.MoveToLineAndOffset(getRegion.EndLine, getRegion.EndColumn);

                            if (getRegion.EndLine != property.Region.EndLine)
                            {
                                startPoint.EndOfLine();

                                getRegion.EndColumn = startPoint.LineCharOffset;
                            }
                        }

                        // The body is read from the project file's IDE text using the possibly
                        // widened clone, so the property's own region is not changed.
                        codeText = FileUtilityService.GetProjectItemIDERegionContent(projectFile, getRegion);

                        // remove get accessor brackets and add method brackets

                        if (codeText.Contains("{"))
                        {
                            if (codeText.Contains("}"))
                            {
                                codeText = ParseGetAccessor(codeText);
                            }
                        }
                    }

                    if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        if (generateBackingField)
                        {
                            // With a backing field the C# getter body is replaced by a return of
                            // the field, whatever was read above.
                            codeText = "return " + backingFieldName + ";";
                        }

                        newCode = newCode + ambience.ConvertToMethod(getMethod, codeText, currentNameSpaceIndent);
                    }
                    else
                    {
                        // Non-C# methods carry an implements clause when the property has one; an
                        // empty or null clause uses the plain ConvertToMethod overload.
                        string implementsText = GetImplementsText(property, getMethod);
                        if (implementsText != null)
                        {
                            if (implementsText.Length > 0)
                            {
                                newCode = newCode + ambience.ConvertToMethod(getMethod,
                                    getMethod.Modifiers, codeText, currentNameSpaceIndent, implementsText);
                            }
                            else
                            {
                                newCode = newCode + ambience.ConvertToMethod(getMethod, codeText, currentNameSpaceIndent);
                            }
                        }
                        else
                        {
                            newCode = newCode + ambience.ConvertToMethod(getMethod, codeText, currentNameSpaceIndent);
                        }
                    }

                    // Counts the newlines so far (field and getter) and adds 2 for C# or 1
                    // otherwise; the declaration rewrite uses this as the setter's line offset in
                    // its output.
                    addedRowsCount = CalculateNumberOfRows(newCode);
                    if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        addedRowsCount = addedRowsCount + 2;
                    }
                    else
                    {
                        addedRowsCount = addedRowsCount + 1;
                    }
                }

                if (setMethod != null)
                {
                    // The setter is separated from the preceding text by a newline unless the
                    // property is interface content; with nothing before it, the code starts with
                    // a newline.
                    if (newCode.Length > 0)
                    {
                        if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                        {
                            if (!property.InterfaceContent)
                            {
                                newCode = newCode + Environment.NewLine;
                            }
                        }
                        else if (!property.InterfaceContent)
                        {
                            newCode = newCode + Environment.NewLine;
                        }
                    }
                    else
                    {
                        newCode = Environment.NewLine;
                    }

                    string codeText = string.Empty;

                    if (property.SetBlock != null)
                    {
                        IRegion setRegion = property.SetBlock.Region.Clone();

                        // The edit point is moved to the end of the set block's line, but the
                        // region read below keeps its recorded end column.
                        if (startPoint != null)
                        {
                            startPoint.MoveToLineAndOffset(setRegion.EndLine, setRegion.EndColumn);
                            startPoint.EndOfLine();
                        }
                        setRegion.EndColumn = setRegion.EndColumn;
                        codeText = FileUtilityService.GetProjectItemIDERegionContent(projectFile, setRegion);

                        // remove set accessor brackets and add method brackets
                        if (codeText.Contains("{"))
                        {
                            if (codeText.Contains("}"))
                            {
                                // The set body is trimmed by the same routine as the get body.
                                codeText = ParseGetAccessor(codeText);
                            }
                        }
                    }

                    if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        if (generateBackingField)
                        {
                            // With a backing field the C# setter body is an assignment of value to
                            // the field.
                            codeText = backingFieldName + " = value;";
                        }

                        // Each setter gets one more newline in front of it, on top of the
                        // separator above.
                        newCode = newCode + Environment.NewLine +
                            ambience.ConvertToMethod(setMethod, codeText, currentNameSpaceIndent);
                    }
                    else
                    {
                        string implementsText = GetImplementsText(property, setMethod);
                        if (implementsText != null)
                        {
                            if (implementsText.Length > 0)
                            {
                                newCode = newCode + Environment.NewLine + ambience.ConvertToMethod(setMethod,
                                    setMethod.Modifiers, codeText, currentNameSpaceIndent,
                                    implementsText);
                            }
                            else
                            {
                                newCode = newCode + Environment.NewLine + ambience.ConvertToMethod(setMethod, codeText,
                                    currentNameSpaceIndent);
                            }
                        }
                        else
                        {
                            newCode = newCode + Environment.NewLine + ambience.ConvertToMethod(setMethod, codeText,
                                currentNameSpaceIndent);
                        }
                    }
                }

                // Visual Basic output always ends with a newline.
                if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                {
                    newCode = newCode + Environment.NewLine;
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref startPoint);
            }

            return newCode;
        }

        /// <summary>
        /// Counts occurrences of Environment.NewLine in newCode, restarting each search one
        /// character after the last match; for example "a", newline, "b", newline gives 2, and an
        /// empty string gives 0.
        /// </summary>
        private static int CalculateNumberOfRows(string newCode)
        {
            int addedRowsCount = 0;
            int delta = 0;
            int index = newCode.IndexOf(Environment.NewLine, delta);
            while (index >= 0)
            {
                index = index + 1;
                index = newCode.IndexOf(Environment.NewLine, index);
                addedRowsCount = addedRowsCount + 1;
            }

            return addedRowsCount;
        }

        /// <summary>
        /// Strips the first and last characters, taken to be the accessor's braces, then any
        /// spaces, CR and LF next to them; tabs are kept. For example "{ return x; }" gives i = 2
        /// and j = 11, so Substring(2, 9) returns "return x;".
        /// </summary>
        private string ParseGetAccessor(string codeText)
        {
            StringBuilder code = new StringBuilder(codeText);

            int length = code.Length - 1;
            int i = 1;
            int j = length - 1;
            for (i = 1; (i < j); i = i + 1)
            {
                // i moves right from index 1 to the first character that is not a space, CR or LF.
                if (code[i] != ' ' && code[i] != '\r' && code[i] != '\n') { break; }
            }

            for (; (j > i); j = j - 1)
            {
                // j moves left from the second-to-last index; at the first character that is not
                // blank it is advanced by one so it becomes an exclusive end.
                if (code[j] != ' ' && code[j] != '\r' && code[j] != '\n')
                {
                    j = j + 1;
                    break;
                }
            }

            return codeText.Substring(i, j - i);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Builds virtual getter and setter methods for a property with suggested unique names; an
        /// output stays null when the property cannot be read, or cannot be written.
        /// </summary>
        public static void CreateMethodsFromProperty(IProperty property, out IMethod getMethod, out IMethod setMethod)
        {
            CreateMethodsFromProperty(property, null, null, out getMethod, out setMethod);
        }

        /// <summary>
        /// Creates in-memory methods through the parser service rather than source text: a getter
        /// returning the property's type with its declaration parameters, and a void setter taking
        /// one parameter. Null names are replaced by suggestions from
        /// SuggestCorrectedSnippetHelper.
        /// </summary>
        private static void CreateMethodsFromProperty(IProperty property, string getMethodName, string SetMethodName,
            out IMethod getMethod, out IMethod setMethod)
        {
            getMethod = null;
            setMethod = null;
            IParserService parser = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));

            // get method
            if (property.CanGet)
            {
                // The getter starts from the property's modifiers; for a read-only property the
                // ReadOnly flag is toggled with XOR, and in Visual Basic a get modifier other than
                // None replaces them.
                MemberModifiers getModifiers = property.Modifiers;
                if (property.IsReadonly)
                {
                    getModifiers = getModifiers ^ MemberModifiers.ReadOnly;
                }

                if (property.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
                {
                    if (property.GetModifiers != MemberModifiers.None)
                    {
                        getModifiers = property.GetModifiers;
                    }
                }

                if (getMethodName == null)
                {
                    getMethodName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForGetAccessor(property);
                }

                // The getter takes the property's declaration parameters, so an indexed property
                // becomes a method with the same parameters.
                getMethod = parser.CreateVirtualMethod(property.ProjectFile, null, property.Parent, getModifiers,
                    property.ReturnType, getMethodName, property.DeclarationParameters);
            }

            // set method
            if (property.CanSet)
            {
                IParameter parameter = null;

                // set parameter type same as property type 
                if (property.Parameters.Count > 0)
                {
                    IParameter localFunctionParameter = property.Parameters[0];

                    parameter = parser.CreateVirtualParameter(null, localFunctionParameter.ReturnType,
                        localFunctionParameter.Modifier, localFunctionParameter.FullyQualifiedName);
                }
                else
                {
                    parameter = parser.CreateVirtualParameter(null, property.ReturnType,
                        ParameterModifier.None, "value");
                }

                IReturnType returnType = parser.CreateVirtualReturnType("System.Void", new int[0], 0);
                ParameterCollection parameters = new ParameterCollection(1);
                parameters.Add(parameter);

                MemberModifiers setModifiers = property.Modifiers;
                // WriteOnly is cleared only when it is present, since XOR on an absent flag would
                // set it.
                if ((setModifiers & MemberModifiers.WriteOnly) == MemberModifiers.WriteOnly)
                {
                    setModifiers = setModifiers ^ MemberModifiers.WriteOnly;
                }

                if (property.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
                {
                    if (property.SetModifiers != MemberModifiers.None)
                    {
                        setModifiers = property.SetModifiers;
                    }
                }

                if (SetMethodName == null)
                {
                    SetMethodName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForSetAccessor(property);
                }

                // The setter gets the property's parent as its parent, with the void return type
                // and the single parameter built above.
                setMethod = parser.CreateVirtualMethod(property.ProjectFile, null, property.Parent,
                    setModifiers, returnType, SetMethodName, parameters);
            }
        }

        /// <summary>
        /// Returns the assignment in which the identifier's expression is the target, or null.
        /// Literal and creation expressions count as a possible target only when the identifier's
        /// definition is not an IMemberChild. In Visual Basic the assignment is dropped when
        /// IntroduceVariableIntoStatement finds it under a return, for, foreach, while, switch
        /// section or lock statement; an assignment whose enclosing member cannot be found is
        /// returned as it is.
        /// </summary>
        private static IExpression GetMemberReferenceExpression(IIdentifier identifier)
        {
            IExpression memberReferenceExpression = identifier.Parent as IExpression;

            if (identifier.Definition != null && identifier.Definition is IMemberChild)
            {
                memberReferenceExpression = GetExpression(memberReferenceExpression, false);
            }
            else
            {
                memberReferenceExpression = GetExpression(memberReferenceExpression, true);
            }

            if (memberReferenceExpression != null)
            {
                IMember parentMember = GetParentMember(memberReferenceExpression);
                if (parentMember != null)
                {
                    if (parentMember.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
                    {
                        if (IntroduceVariableIntoStatement(memberReferenceExpression) == false)
                        {
                            return memberReferenceExpression;
                        }
                    }
                    else
                    {
                        return memberReferenceExpression;
                    }
                }
                else
                {
                    return memberReferenceExpression;
                }
            }
            else
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Climbs from an expression to an enclosing assignment that has it as its first inner
        /// expression. The path is fixed: step into a bracketed unary, require an invocation or
        /// variable (or a literal or creation when allowed), require a unary parent, then in C#
        /// accept one more unary parent, then an optional argument and an optional unknown
        /// expression. Any other shape returns null.
        /// </summary>
        private static IExpression GetExpression(IExpression expression, bool allowRefactoredVar)
        {
            if (expression != null)
            {
                //this is for inline expression i.e. with brackets
                if (expression != null && expression.ExpressionType.Equals(ExpressionType.Unary))
                {
                    if (expression.InnerExpressions != null)
                    {
                        if (expression.InnerExpressions.Count > 0)
                        {
                            expression = expression.InnerExpressions[0];
                        }
                    }
                }
                //this is set in cases of property.x and x
                if (expression.ExpressionType.Equals(ExpressionType.Invocation) ||
                    (expression.ExpressionType.Equals(ExpressionType.Variable) ||
                    (allowRefactoredVar &&
                    (expression.ExpressionType.Equals(ExpressionType.Literal) ||
                    expression.ExpressionType.Equals(ExpressionType.Creation)))))
                {
                    // From here the climb works on the parent, which must be a unary expression
                    // for the search to go on.
                    expression = expression.Parent as IExpression;
                    if (expression != null)
                    {
                        if (expression.ExpressionType.Equals(ExpressionType.Unary))
                        {
                            IExpression parentExpr = null;

                            if (expression.Unit.Project.Language == ProjectLanguage.CSharp)
                            {
                                //in c# there can be n>1 parents of type UnaryExpression, so it needs to be checked recursively
                                parentExpr = expression.Parent as IExpression;
                                if (parentExpr != null)
                                {
                                    if (parentExpr.ExpressionType.Equals(ExpressionType.Unary))
                                    {
                                        expression = parentExpr;
                                        parentExpr = expression.Parent as IExpression;
                                    }
                                }
                            }

                            parentExpr = expression.Parent as IExpression;
                            if (parentExpr != null)
                            {
                                // An argument and then an unknown expression are each stepped over
                                // at most once, in this order.
                                if (parentExpr.ExpressionType.Equals(ExpressionType.Argument))
                                {
                                    expression = parentExpr;
                                    parentExpr = expression.Parent as IExpression;
                                }
                            }

                            if (parentExpr != null)
                            {
                                if (parentExpr.ExpressionType.Equals(ExpressionType.Unknown))
                                {
                                    expression = parentExpr;
                                    parentExpr = expression.Parent as IExpression;
                                }
                            }

                            if (parentExpr != null)
                            {
                                // Only the target side counts: InnerExpressions[0] must be the
                                // very node reached, so a reference on the value side yields null.
                                if (parentExpr.ExpressionType.Equals(ExpressionType.Assignment) &&
                                    ReferenceEquals(parentExpr.InnerExpressions[0], expression))
                                {
                                    return parentExpr;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks up through expression parents to the first statement and reports whether it is a
        /// return, foreach, for, while, switch section or lock statement; any other statement, a
        /// parent that is neither expression nor statement, or the top of the tree gives false.
        /// </summary>
        private static bool IntroduceVariableIntoStatement(IExpression expression)
        {
            object parent = expression.Parent;

            while (parent != null)
            {
                IStatement statement = parent as IStatement;
                if (statement != null)
                {
                    if (statement.StatementType.Equals(StatementType.Return) || //u return statementu..primjer return property.x;
                        statement.StatementType.Equals(StatementType.ForEach) ||
                        statement.StatementType.Equals(StatementType.For) ||
                        statement.StatementType.Equals(StatementType.While) ||
                         statement.StatementType.Equals(StatementType.SwitchSection) ||
                            statement.StatementType.Equals(StatementType.Lock))
                    {
                        return true;
                    }

                    return false;
                }

                IExpression localExpression = parent as IExpression;
                if (localExpression == null)
                {
                    break;
                }

                parent = localExpression.Parent;
            }

            return false;
        }

        /// <summary>
        /// Finds the member that holds an expression by climbing parents: a statement yields its
        /// Member, a local variable its Parent, and a member is returned itself; the climb ends
        /// with null when a parent is none of these and not an expression.
        /// </summary>
        private static IMember GetParentMember(IExpression exp)
        {
            IExpression parentMemberExp = exp;

            while (parentMemberExp != null && parentMemberExp.Parent != null)
            {
                // first try to find statement
                if (parentMemberExp.Parent is IStatement)
                {
                    return ((IStatement)parentMemberExp.Parent).Member;
                }

                // second try to find local variable definition
                if (parentMemberExp.Parent is ILocalVariable)
                {
                    return ((ILocalVariable)parentMemberExp.Parent).Parent;
                }

                // second find member definition - property etc.
                if (parentMemberExp.Parent is IMember)
                {
                    return (IMember)parentMemberExp.Parent;
                }

                parentMemberExp = parentMemberExp.Parent as IExpression;
            }

            return null;
        }

        /// <summary>
        /// Returns the region of an assignment's value side (its second inner expression), or null
        /// for any other expression or for fewer than two inner expressions.
        /// </summary>
        private static IRegion GetMemberReferenceExpression(IProjectFile projectFile, IExpression memberReferenceExpression)
        {
            IRegion memberRegion = null;

            // in Visual Basic .NET regions of assignment and getting value are joined
            // so we have to calculate them again based on partial region
            if (memberReferenceExpression.ExpressionType == ExpressionType.Assignment)
            {
                if (memberReferenceExpression.InnerExpressions != null)
                {
                    if (memberReferenceExpression.InnerExpressions.Count > 1)
                    {
                        memberRegion = memberReferenceExpression.InnerExpressions[1].Region;
                    }
                }
            }

            return memberRegion;
        }

        /// <summary>
        /// Builds the Visual Basic implements text by dropping the last dot-separated part of the
        /// string form of the property's ImplementsIdentifiers, for example "IShape.Area" gives
        /// "IShape"; text without a dot is kept whole, and a null list gives an empty string.
        /// </summary>
        private string GetImplementsText(IProperty property, IMethod getMethod)
        {
            string implementsText = string.Empty;
            if (property.ImplementsIdentifiers != null)
            {
                implementsText = property.ImplementsIdentifiers.ToString();
                if (implementsText != null)
                {
                    if (implementsText.Length > 0)
                    {
                        string[] implementsParts = implementsText.Split('.');
                        if (implementsParts != null && implementsParts.Length > 1)
                        {
                            implementsText = string.Join(".", implementsParts, 0, implementsParts.Length - 1);
                        }
                    }
                }
            }

            return implementsText;
        }

        #endregion

        /// <summary>
        /// Only when disposing does it call the base and drop the references to the property,
        /// methods, services and lists; Run would then find its services null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // cleaning members
            if (disposing)
            {
                base.Dispose(disposing);
                getMethod = null;
                setMethod = null;
                property = null;
                projectFile = null;
                projectFileIdentifierList = null;
                ambienceService = null;
                outputViewService = null;
                outputStringCollection = null;
            }
        }
    }

    #endregion
}
