/*
 * Converts a property into a getter method and a setter method, and rewrites the recorded uses of
 * the property in code into calls to those methods. The constructor captures the property, its
 * accessor methods (or unique names derived for them), a per-file list of sorted identifier
 * regions and a table that maps each region to its parsed identifier. Run edits the Visual Studio
 * text documents that are already open through EnvDTE edit points, while RunForPreview applies the
 * same rewrites to a SyntaxEditor document and keeps a region list in step. Both walk a file's
 * regions from last to first. A region that holds the property declaration is replaced by
 * generated method code built in CreateAccessorMethodsCode, an assignment to the property becomes
 * a setter call with the right side in parentheses, and other accesses become getter calls. Run
 * backs up the files first, collects short output rows and flushes them at the end, and restores
 * the backup on failure.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Windows.Forms;

using EnvDTE;
using EnvDTE80;

using ActiproSoftware.SyntaxEditor;


using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Win32;

using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Commands
{
    /// <summary>
    /// This class represents Property To Method command.
    /// </summary>
    public sealed class SavePropertyToMethodCommand : AbstractCommand
    {        
        #region Fields

        /// <summary>
        /// One entry per project file, each holding that file's identifier regions in sorted order.
        /// When this is null or empty, Run and RunForPreview make no edits.
        /// </summary>
        private ProjectFileSortedRegionsDictionary projectFileSortedRegionsDictionary;
        /// <summary>
        /// Keys are IRegion objects from the sorted region lists and values are IIdentifier
        /// objects. A region missing from the table gives a null identifier, so its text is
        /// replaced by an empty string, which deletes it.
        /// </summary>
        private Hashtable identifierHashtable;
        /// <summary>
        /// May be null. When it is null, plain reads of the property are rewritten to the setter
        /// name instead.
        /// </summary>
        private IMethod getAccesorMethod;
        /// <summary>
        /// May be null. In the preview path, a null setter means assignments are rewritten like
        /// reads.
        /// </summary>
        private IMethod setAccesorMethod;
        /// <summary>
        /// Its Name appears in every output message and in the Visual Basic With comparison, and
        /// its accessor methods are reused only for a declaration region whose parent equals this
        /// object.
        /// </summary>
        private IProperty cachedProperty;
        /// <summary>
        /// The file that holds the property. It is backed up by Run and is the source of
        /// right-hand-side text in the preview path.
        /// </summary>
        private IProjectFile projectFile;
        private IAmbienceAddInService ambienceAddInService;
        private OutputViewService outputViewService;
        /// <summary>
        /// Fixed at construction. Both names are used for the cached property and for any other
        /// property whose declaration shows up in the regions.
        /// </summary>
        private string getAccessorMethodUniqueName = string.Empty;
        private string setAccessorMethodUniqueName = string.Empty;
        /// <summary>
        /// Short output rows gathered while editing and handed to FlushOutputText only after every
        /// file has been processed. Dispose nulls it.
        /// </summary>
        private StringCollection _outputRowList = new StringCollection();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the SavePropertyToMethodCommand class.
        /// </summary>
        /// <param name="getMethod">Get method of property.</param>
        /// <param name="setMethod">Set method of property.</param>
        /// <param name="property">Property.</param>
        /// <param name="projectFileIdentifierList">Project file sorted regions dictionary.</param>
        /// <param name="memberIdentifierTable">Member identifier table.</param>
        public SavePropertyToMethodCommand(IMethod getMethod, IMethod setMethod, IProperty property,
            ProjectFileSortedRegionsDictionary projectFileIdentifierList, Hashtable memberIdentifierTable)
        {  
            // A null method argument is allowed, but property must not be null, because its
            // ProjectFile is read here.
            getAccesorMethod = getMethod;
            setAccesorMethod = setMethod;
            cachedProperty = property;
            projectFile = property.ProjectFile;

            projectFileSortedRegionsDictionary = projectFileIdentifierList;
            identifierHashtable = memberIdentifierTable;            

            // Both services are fetched from the global ServiceManager once and kept for the edit
            // helpers and the output messages.
            ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService));
            outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));

            // A supplied accessor method keeps its own name. Otherwise
            // SuggestCorrectedSnippetHelper derives a unique name from the property, so both names
            // always have a value, even for an accessor the property lacks.
            if (getAccesorMethod != null)
            {
                getAccessorMethodUniqueName = getAccesorMethod.Name;                
            }
            else
            {
                getAccessorMethodUniqueName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForGetAccessor(property);
            }

            if (setAccesorMethod != null)
            {
                setAccessorMethodUniqueName = setAccesorMethod.Name;                
            }
            else
            {
                setAccessorMethodUniqueName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForSetAccessor(property);
            }
        }

        #endregion

        #region Methods for public use

        /// <summary>
        /// This method continue the primary thread execution for this command.
        /// </summary>
        public override void Run()
        {
            // The output pane is cleared so this run's rows start on an empty pane.
            outputViewService.Clear();
            outputViewService.AddRow("\n  ------ Property To Method operation started: ------\n\n");

            // These services are looked up on every run. The local ambience service hides the
            // field inside Run only, and the editing helpers read the field.
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
            IUndoContextService undoContextService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));

            // The backup is taken before any edit, so UndoAndPop in either catch block has a state
            // to return to.
            backupService.Backup(projectFile, projectFileSortedRegionsDictionary, HistoryItemOperation.PropertyToMethod);
            // Declared outside the loop so the inner finally can release the COM reference.
            // isDocumentDirty is set by the helpers on the first edit and tells UndoAndPop whether
            // text changed.
            TextDocument textDocument = null;
            bool isDocumentDirty = false;
            try
            {
                // This fix is needed to exclude projectfiles which do not 
                // have information about sorted regions .
                if (projectFileSortedRegionsDictionary != null)
                {
                    // Files are visited by index. The count is read once, so the dictionary must
                    // not change during the loop.
                    if (projectFileSortedRegionsDictionary.Count > 0)
                    {
                        int projectFileSortedRegionsCount = projectFileSortedRegionsDictionary.Count;
                        for (int fileCounter = 0; fileCounter < projectFileSortedRegionsCount; fileCounter++)
                        {
                            ProjectFileSortedRegions projectFileSortedRegions = projectFileSortedRegionsDictionary[fileCounter];

                            IProjectFile currentProjectFile = projectFileSortedRegions.ProjectFile;
                            RegionCollection sortedRegions = projectFileSortedRegions.SortedRegions;

                            #region If Sorted Regions is null or count is 0 then skip

                            // This fix is needed to exclude projectfiles which do not 
                            // have information about sorted regions .
                            if (sortedRegions == null)
                            {
                                // A file with no region list has nothing to rewrite and is
                                // skipped.
                                continue;
                            }

                            // An empty list is skipped as well, so no edit points are created for
                            // that file.
                            if (sortedRegions.Count == 0)
                            {
                                continue;
                            }

                            #endregion

                            // A ParserException for one file is logged and the loop moves on to
                            // the next file. Any other exception escapes to the outer catch
                            // blocks, which undo all work.
                            try
                            {
                                // Only files already open in the IDE are edited. A null document
                                // skips the file without a message.
                                textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(currentProjectFile);
                                if (textDocument != null)
                                {                                   
                                    // Edits go first, then the file joins the undo context, then
                                    // it is parsed again so the parse sees the rewritten text.
                                    ProcessProjectFileDOM(currentProjectFile, textDocument, sortedRegions, ref isDocumentDirty);
                                    undoContextService.AddFile(currentProjectFile);                                    

                                    IParseInformation parseInfo = parserService.ParseFile(currentProjectFile);
                                }
                            }
                            catch (ParserException exp)
                            {
                                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                handledExceptionService.LogExceptionHandler(exp);
                            }
                            finally
                            {
                                // Runs after each file, even after an exception, so every acquired
                                // TextDocument reference is released.
                                MemoryUtil.ReleaseComObject<TextDocument>(ref textDocument);
                            }
                        }
                    }
                }

                // Short rows are written in one block after all files and before the success
                // banner.
                outputViewService.FlushOutputText(_outputRowList);
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Property To Method operation was done successfully.\n");
                outputViewService.ActivateOutputPanes(true);
            }
            catch (SaveCanceledException exp)
            {
                // A cancelled save is reported to the user as a warning and then the backup is
                // restored.
                IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                messageService.ShowExclamation(exp.Message, TalreLio.Core.Constants.ApplicationName);

                outputViewService.AddRow(string.Format(System.Globalization.CultureInfo.InvariantCulture, "  warning: {0}\n", exp.Message));
                backupService.UndoAndPop(isDocumentDirty);
                
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Property To Method operation failed\n");
                outputViewService.ActivateOutputPanes(false);
            }
            catch (Exception exp)
            {
                // Any other failure is logged, shown as an error row, and the backup is restored
                // the same way.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(exp);

                outputViewService.AddRow(string.Format(System.Globalization.CultureInfo.InvariantCulture, "  error: {0}\n", exp.Message));
                backupService.UndoAndPop(isDocumentDirty);

                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Property To Method operation failed\n");
                outputViewService.ActivateOutputPanes(false);
            }
        }

        /// <summary>
        /// Applies the same rewrites to a SyntaxEditor document for preview. It uses the region
        /// list of the first dictionary entry whose ProjectFile equals projectFile. regionList
        /// holds the current positions of the regions, and the helpers update it after each edit.
        /// Any exception is logged and swallowed, so the document can be left partly rewritten.
        /// </summary>
        public void RunForPreview( ActiproSoftware.SyntaxEditor.Document document, IProjectFile projectFile, RegionListDictionary regionList)
        {
            try
            {
                RegionCollection sortedRegions = null;
                if( projectFileSortedRegionsDictionary != null )
                {
                    if (projectFileSortedRegionsDictionary.Count > 0)
                    {
                        int projectFileSortedRegionsCount = projectFileSortedRegionsDictionary.Count;
                        for (int fileCounter = 0; fileCounter < projectFileSortedRegionsCount; fileCounter++)
                        {
                            ProjectFileSortedRegions projectFileSortedRegions = projectFileSortedRegionsDictionary[fileCounter];
                            // object.Equals lets a null ProjectFile match a null argument. The
                            // first match ends the search.
                            if (object.Equals(projectFile, projectFileSortedRegions.ProjectFile))
                            {
                                sortedRegions = projectFileSortedRegions.SortedRegions;
                                break;
                            }
                        }
                    }
                }

                // When no entry matched, sortedRegions stays null and the document is left
                // unchanged.
                if (sortedRegions != null)
                {
                    if (sortedRegions.Count > 0)
                    {
                        int regionsCount = sortedRegions.Count;
                        // Walking from the last region backward means an edit lands after the
                        // regions still to be handled, which keeps their stored start positions
                        // usable.
                        for (int i = regionsCount - 1; i >= 0; i--)
                        {
                            IRegion identifierRegion = sortedRegions[i];
                            // A null slot is skipped without any edit.
                            if (identifierRegion == null)
                            {
                                continue;
                            }

                            string insertRegionContent = string.Empty;

                            IIdentifier identifier = null;
                            // The region object itself is the key, so lookup depends on the same
                            // IRegion instances as those in the dictionary.
                            if (identifierHashtable.ContainsKey(identifierRegion))
                            {
                                identifier = (IIdentifier)identifierHashtable[identifierRegion];
                            }

                            
                            if (identifier != null)
                            {

                                // A region that names a property definition is a declaration, not
                                // a use. It is replaced by generated methods instead of a call.
                                if (identifier.Parent is IProperty)
                                {
                                    if (identifier.Type == IdentifierType.Definition)
                                    {
                                        IProperty identifierCachedProperty = null;
                                        IMethod identifierCachedGetAccessorMethod = null;
                                        IMethod identifierCachedSetAccessorMethod = null;

                                        // Only the cached property reuses the supplied accessor
                                        // methods. Any other property gets fresh virtual methods,
                                        // named with this command's two unique names.
                                        if (object.Equals(identifier.Parent, cachedProperty))
                                        {
                                            identifierCachedProperty = cachedProperty;
                                            identifierCachedGetAccessorMethod = getAccesorMethod;
                                            identifierCachedSetAccessorMethod = setAccesorMethod;
                                        }
                                        else
                                        {
                                            identifierCachedProperty = identifier.Parent as IProperty;
                                            SavePropertyToMethodCommand.CreateMethodsFromProperty(identifierCachedProperty,
                                                getAccessorMethodUniqueName, setAccessorMethodUniqueName,
                                                out identifierCachedGetAccessorMethod, out identifierCachedSetAccessorMethod);
                                        }

                                        // regionList and the index i are passed so the helper can
                                        // resize this region's entry and shift the regions after
                                        // it.
                                        ProcessIdentifier(document, identifierCachedProperty, identifierCachedGetAccessorMethod, identifierCachedSetAccessorMethod,
                                            identifierRegion, i, regionList);
                                        // ProcessIdentifier has already removed the declaration,
                                        // so the common replacement at the end of the loop is
                                        // skipped.
                                        continue;
                                    }
                                }

                                // Non-null only when the identifier is the left side of an
                                // assignment. See UpperAssignmentExpression.
                                IExpression assignmentExpression = GetAssignmentExpression(identifier);
                                // With no setter method, an assignment falls through to the getter
                                // branch and is rewritten like a read.
                                if (assignmentExpression != null &&
                                    setAccesorMethod != null)
                                {
                                    // Only the method name goes into the identifier region. The
                                    // argument list is produced by moving the right side into
                                    // parentheses below.
                                    insertRegionContent = setAccessorMethodUniqueName;

                                    // Normal case:
                                    // TestObject.Test = value;

                                    // Getting invocation region result in this case :
                                    // TestObject.set_Test(value)                                    

                                    IRegion leftInner = null;
                                    IRegion rightInner = null;
                                    // Assignments with fewer than two inner expressions leave both
                                    // regions null, so only the identifier gets renamed.
                                    if (assignmentExpression.ExpressionType == ExpressionType.Assignment)
                                    {
                                        if (assignmentExpression.InnerExpressions != null)
                                        {
                                            if (assignmentExpression.InnerExpressions.Count > 1)
                                            {
                                                // TestObject.Test = value;

                                                // leftInner = TestObject.Test
                                                // rightInner = value

                                                leftInner = assignmentExpression.InnerExpressions[0].Region;
                                                rightInner = assignmentExpression.InnerExpressions[1].Region;
                                            }
                                        }
                                    }

                                    // If leftInner and rightInner regions are not null then create the new
                                    // method invocation code
                                    if (leftInner != null &&
                                        rightInner != null)
                                    {
                                        // The right-side text is read through FileUtilityService
                                        // from the field projectFile at the parsed coordinates,
                                        // not from the preview document.
                                        string replaceContent = FileUtilityService.GetProjectItemIDERegionContent(projectFile, rightInner);
                                        // Removes everything from the end of the left side to the
                                        // end of the right side. For obj.Test = x + 1; this leaves
                                        // obj.Test; in the document.
                                        SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(document, leftInner.EndLine, leftInner.EndColumn, rightInner.EndLine, rightInner.EndColumn);
                                        // The line span of the left side is passed as the line
                                        // shift for the regions after index i.
                                        SaveDocumentSyntaxEditorHelper.ShiftRegionLines(leftInner.EndLine - leftInner.StartLine, i, regionList);

                                        // Column delta for the identifier region. A multi-line
                                        // left side gives -(EndColumn - 1). A one-line left side
                                        // from column 5 to 13 gives -(13 - 5) = -8.
                                        int identifierLeftInnerColumnDif = 0;
                                        if (leftInner.EndLine - leftInner.StartLine > 0)
                                        {
                                            identifierLeftInnerColumnDif = -(leftInner.EndColumn - 1);                                            
                                        }
                                        else
                                        {
                                            identifierLeftInnerColumnDif = -(leftInner.EndColumn - leftInner.StartColumn);
                                        }
                                        
                                        // Passes the delta and the left side's end line so the
                                        // helper can move this region's columns.
                                        SaveDocumentSyntaxEditorHelper.UpdateIdentifierColumn(leftInner.EndLine, identifierLeftInnerColumnDif,
                                            identifierRegion, i, regionList);

                                        // Set parentheses around right inner code
                                        if (replaceContent.Trim().Length > 0)
                                        {
                                            // The parenthesised right-side text is inserted at the
                                            // left side's start line and column.
                                            SaveDocumentSyntaxEditorHelper.InsertTextAtLineColumn(document, string.Concat("(", replaceContent , ")"), 
                                                leftInner.StartLine, leftInner.StartColumn);
                                        }
                                    }
                                }
                                else if (getAccesorMethod != null)
                                {
                                    // Reads become a no-argument getter call, for example
                                    // GetTest().
                                    insertRegionContent = string.Concat(getAccessorMethodUniqueName, "()");
                                }
                                else
                                {
                                    // With neither an assignment to rewrite nor a getter, a read
                                    // becomes a no-argument call to the setter name.
                                    insertRegionContent = string.Concat(setAccessorMethodUniqueName, "()");
                                }
                            }

                            // Uses the region's original coordinates. For a region with no
                            // identifier, insertRegionContent is empty, so the region text is
                            // deleted.
                            SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(document, insertRegionContent, identifierRegion.StartLine, identifierRegion.StartColumn,
                                identifierRegion.EndLine, identifierRegion.EndColumn);

                            // Updates regionList for the length change between the old region text
                            // and insertRegionContent.
                            SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(insertRegionContent, identifierRegion, i, regionList);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors are only logged. The caller gets no signal that the preview is
                // incomplete.
                IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                handledExceptionService.LogExceptionHandler(exp);
            }
        }

        #endregion

        #region Methods for internal use

        /// <summary>
        /// Rewrites one open text document through EnvDTE. Regions are handled from last to first.
        /// Declarations go to ProcessIdentifier, assignments are turned into setter calls, and
        /// other uses become getter calls. Each rewritten use adds a short output row and a
        /// task-list row. The first edit sets isDocumentDirty for the caller's undo.
        /// </summary>
        private void ProcessProjectFileDOM(IProjectFile projectFile, TextDocument textDocument, RegionCollection sortedRegions, ref bool isDocumentDirty)
        {
            TextPoint textPoint = null;
            EditPoint editPointStart = null;
            EditPoint editPointEnd = null;
            try
            {
                // Two edit points are created once and then moved to absolute line and offset
                // positions for each edit, so they never depend on earlier moves.
                textPoint = textDocument.StartPoint;
                editPointStart = textPoint.CreateEditPoint();
                editPointEnd = textPoint.CreateEditPoint();

                int count = sortedRegions.Count;
                // Replacing text at a later position does not change the line and column of
                // earlier text, so the parser's regions stay valid for the regions not yet
                // handled.
                for (int i = count - 1; i >= 0; i--)
                {
                    IRegion identifierRegion = sortedRegions[i];
                    // Null entries are skipped before any message or edit.
                    if (identifierRegion == null)
                    {
                        continue;
                    }

                    // Stays 0 throughout this method, so every reported line is the region's own
                    // start line.
                    int insertRegionLengthDifference = 0;
                    string insertRegionContent = string.Empty;
                    // With no table entry, identifier stays null and the region is later replaced
                    // by an empty string.
                    IIdentifier identifier = null;
                    if (identifierHashtable.ContainsKey(identifierRegion))
                    {
                        identifier = (IIdentifier)identifierHashtable[identifierRegion];
                    }

                    // Insert getter or setter method invocation into code
                    if (identifier != null)
                    {

                        if (identifier.Parent is IProperty)
                        {
                            // Declarations of the cached property reuse the supplied methods.
                            // Other properties get virtual methods created with the same two
                            // unique names.
                            if (identifier.Type == IdentifierType.Definition)
                            {
                                IProperty identifierCachedProperty = null;
                                IMethod identifierCachedGetAccessorMethod = null;
                                IMethod identifierCachedSetAccessorMethod = null;

                                if (object.Equals(identifier.Parent, cachedProperty))
                                {
                                    identifierCachedProperty = cachedProperty;
                                    identifierCachedGetAccessorMethod = getAccesorMethod;
                                    identifierCachedSetAccessorMethod = setAccesorMethod;
                                }
                                else
                                {
                                    identifierCachedProperty = identifier.Parent as IProperty;
                                    SavePropertyToMethodCommand.CreateMethodsFromProperty(identifierCachedProperty,
                                        getAccessorMethodUniqueName, setAccessorMethodUniqueName,
                                        out identifierCachedGetAccessorMethod, out identifierCachedSetAccessorMethod);
                                }

                                // The returned line offset is not used here. continue skips the
                                // use-site message and replacement, because ProcessIdentifier logs
                                // its own rows.
                                ProcessIdentifier(projectFile, identifierCachedProperty, identifierCachedGetAccessorMethod, identifierCachedSetAccessorMethod,
                                    textDocument, ref isDocumentDirty);
                                continue;
                            }
                        }

                        // In this path every assignment is rewritten as a setter call, whether or
                        // not a setter method was supplied.
                        IExpression assignmentExpression = GetAssignmentExpression(identifier);
                        if (assignmentExpression != null)
                        {
                            // Visual Basic special case for member access inside a With block.
                            // When the assignment's parent member is a property whose name matches
                            // the cached property, ignoring case as Visual Basic does, only the
                            // identifier is replaced by the getter name. No parentheses are added
                            // and no output row is written.
                            if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                            {
                                // If property is used in With
                                IExpression parentDotExpression = identifier.Parent as IExpression;
                                if (parentDotExpression != null)
                                {
                                    if (parentDotExpression.ExpressionType == ExpressionType.MemberAccess)
                                    {
                                        IMember expressionParentMember = assignmentExpression.ParentMember;
                                        if (expressionParentMember != null &&
                                            expressionParentMember is IProperty)
                                        {
                                            if (string.Compare(expressionParentMember.Name, cachedProperty.Name, StringComparison.OrdinalIgnoreCase) == 0)
                                            {
                                                editPointStart.MoveToLineAndOffset(identifier.Region.StartLine, identifier.Region.StartColumn);
                                                editPointEnd.MoveToLineAndOffset(identifier.Region.EndLine, identifier.Region.EndColumn);
                                                ambienceAddInService.DeleteRegionInTextDocument(editPointStart, editPointEnd);
                                                ambienceAddInService.InsertTextInTextDocument(editPointStart, getAccessorMethodUniqueName);
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }

                            // Normal case:
                            // TestObject.Test = value;

                            // Getting invocation region result in this case :
                            // TestObject.Test
                            // Then we have to insert "value" (right inner) inside parantheses

                            // TestObject.set_Test(value)                                    
                            insertRegionContent = setAccessorMethodUniqueName;
                            // These stay null unless the assignment has both a left and a right
                            // inner expression.
                            IRegion leftInner = null;
                            IRegion rightInner = null;

                            // Only a plain Assignment expression is split into left and right
                            // regions.
                            if (assignmentExpression.ExpressionType == ExpressionType.Assignment)
                            {
                                if (assignmentExpression.InnerExpressions != null)
                                {
                                    if (assignmentExpression.InnerExpressions.Count > 1)
                                    {
                                        // TestObject.Test = value;

                                        // leftInner = TestObject.Test
                                        // rightInner = value

                                        leftInner = assignmentExpression.InnerExpressions[0].Region;
                                        // The first inner expression is the left side and the
                                        // second is the right side, for example TestObject.Test
                                        // and value.
                                        rightInner = assignmentExpression.InnerExpressions[1].Region;

                                        // Some declarations can be like this :
                                        // TestObject.Test = value;TestObject.Test = DateTime.Now;TestObject.Test = 0

                                        // In that case there is one line not three lines
                                        // and we have to leftInner EndColumn and rightInner EndColumn values
                                        // to recalculate the left inner declaration string correctly 
                                        int indexOfMemberAssignment = i;
                                        // Counts later regions on the same line. Those were
                                        // already rewritten to getter calls, which makes the line
                                        // longer. For each one, the right side's end column grows
                                        // by getter name length minus property name length plus 2.
                                        // For GetTest and Test, that is 7 - 4 + 2 = 5 columns. The
                                        // region object is modified in place.
                                        while (indexOfMemberAssignment < count - 1 &&
                                            sortedRegions[indexOfMemberAssignment + 1].StartLine == identifierRegion.StartLine)
                                        {
                                            rightInner.EndColumn = rightInner.EndColumn + getAccessorMethodUniqueName.Length -
                                                cachedProperty.Name.Length + "()".Length;

                                            indexOfMemberAssignment++;
                                        }
                                    }
                                }
                            }

                            // If leftInner and rightInner regions are not null then create the new
                            // method invocation code
                            if (leftInner != null &&
                                rightInner != null)
                            {
                                // Fetches the right-side text using the possibly widened region.
                                string replaceContent = FileUtilityService.GetProjectItemIDERegionContent(projectFile, rightInner);

                                // Deletes from the end of the left side to the end of the right
                                // side, then inserts "(value)" at that point, giving
                                // TestObject.Test(value). This edit sits right of the identifier,
                                // so the identifier's columns are still correct for the
                                // replacement below.
                                editPointStart.MoveToLineAndOffset(leftInner.EndLine, leftInner.EndColumn);
                                editPointEnd.MoveToLineAndOffset(rightInner.EndLine, rightInner.EndColumn);
                                ambienceAddInService.DeleteRegionInTextDocument(editPointStart, editPointEnd);

                                // Set parentheses around right inner code
                                ambienceAddInService.InsertTextInTextDocument(editPointStart, 
                                    string.Concat("(", replaceContent , ")"));
                            }
                        }
                        else
                        {
                            // Plain read: use the getter name, or the setter name when the command
                            // has no getter.
                            if (getAccesorMethod != null)
                            {
                                insertRegionContent = getAccessorMethodUniqueName;
                            }
                            else
                            {
                                insertRegionContent = setAccessorMethodUniqueName;
                            }

                            // "()" is added only for a property without declaration parameters. A
                            // parameterized property access keeps its existing argument list after
                            // the new name.
                            if (cachedProperty.DeclarationParameters == null ||
                                cachedProperty.DeclarationParameters.Count == 0)
                            {
                                if (getAccesorMethod != null)
                                {
                                    insertRegionContent = string.Concat(insertRegionContent, "()");
                                }
                                else
                                {
                                    insertRegionContent = string.Concat(insertRegionContent, "()");
                                }
                            }
                        }
                    }

                    // The short form goes to _outputRowList for the final flush. The long form
                    // includes the file, line and column.
                    string message = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "  Replaced property '{0}' access with method '{1}' invocation ...\n",
                        cachedProperty.Name, insertRegionContent);

                    string longMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "  Replaced property '{0}' access with method '{1}' invocation in file '{2}' at line {3}, col {4} ...",
                        cachedProperty.Name, insertRegionContent, projectFile.FullName, identifierRegion.StartLine + insertRegionLengthDifference,
                        identifierRegion.StartColumn);

                    _outputRowList.Add(OutputViewService.PrepareOutputText(message, projectFile.FullName, identifierRegion.StartLine +
                        insertRegionLengthDifference, identifierRegion.StartColumn));

                    // Added to the pane right away and forced into the task list, keyed by file
                    // and line.
                    outputViewService.AddRowWithForceTaskList(longMessage,
                        projectFile.FullName, identifierRegion.StartLine + insertRegionLengthDifference);

                    // Final step for every non-declaration region: the identifier text is replaced
                    // by insertRegionContent. When there is no identifier, this is an empty
                    // string, which deletes the region.
                    editPointStart.MoveToLineAndOffset(identifierRegion.StartLine, identifierRegion.StartColumn);
                    editPointEnd.MoveToLineAndOffset(identifierRegion.EndLine, identifierRegion.EndColumn);
                    ambienceAddInService.DeleteRegionInTextDocument(editPointStart, editPointEnd);

                    // Set before the insert, so an exception during the insert still leaves the
                    // document marked as changed.
                    if (isDocumentDirty == false)
                    {
                        isDocumentDirty = true;
                    }

                    ambienceAddInService.InsertTextInTextDocument(editPointStart, insertRegionContent);
                }
            }
            finally
            {
                // Each COM object created in this method is released, even on failure.
                MemoryUtil.ReleaseComObject<EditPoint>(ref editPointStart);
                MemoryUtil.ReleaseComObject<EditPoint>(ref editPointEnd);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }            
        }      
        
        /// <summary>
        /// Replaces a property declaration with generated accessor methods in an open text
        /// document. The method code is inserted right after the property's end, then the text from
        /// the start of the declaration line to the property's end is deleted, and then the new
        /// code is formatted. Returns the setter's line offset from the start of the generated
        /// code, which is also used to report where the setter was inserted.
        /// </summary>
        private int ProcessIdentifier(IProjectFile projectFile, IProperty identifierCachedProperty, IMethod identifierCachedGetAccessorMethod, IMethod identifierCachedSetAccessorMethod,
            TextDocument textDocument, ref bool isDocumentDirty)
        {
            int identifierCachedPropertyAccessorMethodsEndLineDif = 0;

            TextPoint textPoint = null;
            EditPoint editPointStart = null;
            EditPoint editPointEnd = null;

            try
            {
                textPoint = textDocument.StartPoint;
                editPointStart = textPoint.CreateEditPoint();
                editPointEnd = textPoint.CreateEditPoint();

                // The property end is captured before inserting, because the insertion point is at
                // that end.
                int parentCachedPropertyEndLine = identifierCachedProperty.Region.EndLine;
                int parentCachedPropertyEndColumn = identifierCachedProperty.Region.EndColumn;

                // The document lets the accessor-body extraction extend regions to line ends. The
                // indentation prefix is empty here because the inserted range is formatted
                // afterwards.
                string accessorMethodsCode = CreateAccessorMethodsCode(textDocument, string.Empty,
                    projectFile, identifierCachedProperty, identifierCachedGetAccessorMethod, identifierCachedSetAccessorMethod,
                    out identifierCachedPropertyAccessorMethodsEndLineDif);

                // The getter is reported at the property's start line, column 1.
                if (identifierCachedGetAccessorMethod != null)
                {
                    string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "  Inserted new method '{0}' ...\n", getAccessorMethodUniqueName);
                    string longMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "  Inserted new method '{0}' in file '{1}' at line {2} ...", getAccessorMethodUniqueName, projectFile.FullName,
                        identifierCachedProperty.Region.StartLine, 1);

                    _outputRowList.Add(OutputViewService.PrepareOutputText(message, projectFile.FullName,
                        identifierCachedProperty.Region.StartLine, 1));

                    outputViewService.AddRowWithForceTaskList(longMessage,
                        projectFile.FullName, identifierCachedProperty.Region.StartLine);
                }

                if (identifierCachedSetAccessorMethod != null)
                {
                    string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "  Inserted new method '{0}' ...\n", setAccessorMethodUniqueName);
                    string longMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "  Inserted new method '{0}' in file '{1}' at line {2} ...", setAccessorMethodUniqueName, projectFile.FullName,
                        identifierCachedProperty.Region.StartLine + identifierCachedPropertyAccessorMethodsEndLineDif, 1);

                    _outputRowList.Add(OutputViewService.PrepareOutputText(message, projectFile.FullName,
                        identifierCachedProperty.Region.StartLine + identifierCachedPropertyAccessorMethodsEndLineDif, 1));

                    outputViewService.AddRowWithForceTaskList(longMessage,
                        projectFile.FullName, identifierCachedProperty.Region.StartLine + identifierCachedPropertyAccessorMethodsEndLineDif);
                }

                // Both points sit at the property's end before anything is inserted.
                editPointStart.MoveToLineAndOffset(parentCachedPropertyEndLine, parentCachedPropertyEndColumn);
                editPointEnd.MoveToLineAndOffset(parentCachedPropertyEndLine, parentCachedPropertyEndColumn);
                if (isDocumentDirty == false)
                {
                    isDocumentDirty = true;
                }

                // The code is inserted at editPointEnd. The line count below is read from where
                // editPointEnd ends up after the insert.
                ambienceAddInService.InsertTextInTextDocument(editPointEnd, accessorMethodsCode);
                // Moving the start point to the beginning of its line makes the line difference
                // cover every inserted line.
                editPointStart.StartOfLine();

                int accessorMethodsCodeLinesCount = editPointEnd.Line - editPointStart.Line;
                // The declaration identifier's region is cloned so the code model's region object
                // is not changed.
                IRegion newRegion = identifierCachedProperty.DeclarationIdentifier.Region.Clone();

                // Deletion starts at column 1 of the declaration line, so any text before the
                // declaration on that line is removed too.
                parentCachedPropertyEndLine = newRegion.StartLine;
                parentCachedPropertyEndColumn = 1;

                // The property's stored end is still valid because the inserted text lies after
                // it.
                int cachedPropertyAccessorEndLine = identifierCachedProperty.Region.EndLine;
                int cachedPropertyAccessorEndColumn = identifierCachedProperty.Region.EndColumn;

                editPointStart.MoveToLineAndOffset(parentCachedPropertyEndLine, parentCachedPropertyEndColumn);
                editPointEnd.MoveToLineAndOffset(cachedPropertyAccessorEndLine, cachedPropertyAccessorEndColumn);

                // Only the generated methods remain. The end point is then moved down by the
                // inserted line count to the end of that line, so the format range covers the
                // whole new code.
                ambienceAddInService.DeleteRegionInTextDocument(editPointStart, editPointEnd);
                editPointEnd.LineDown(accessorMethodsCodeLinesCount);
                editPointEnd.EndOfLine();

                ambienceAddInService.FormatRegionInTextDocument(editPointStart, editPointEnd);
            }
            finally
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref editPointStart);
                MemoryUtil.ReleaseComObject<EditPoint>(ref editPointEnd);
                MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
            }

            return identifierCachedPropertyAccessorMethodsEndLineDif;
        }

        /// <summary>
        /// Preview counterpart of the declaration rewrite on a SyntaxEditor document. It inserts
        /// the generated methods after the property, deletes the property's lines, then resizes
        /// this region's entry in regionList to the new code and shifts later regions by the
        /// line-count change.
        /// </summary>
        private void ProcessIdentifier(ActiproSoftware.SyntaxEditor.Document document, IProperty identifierCachedProperty, IMethod identifierCachedGetAccessorMethod,
            IMethod identifierCachedSetAccessorMethod, IRegion identifierCachedPropertyActualRegion, int regionCounter, RegionListDictionary regionList)
        {
            // Region lines are 1-based and SyntaxEditor positions are 0-based, so StartLine - 1
            // with column 0 is the start of the property's first line.
            ActiproSoftware.SyntaxEditor.Position propertyStartPosition = new ActiproSoftware.SyntaxEditor.Position(identifierCachedProperty.Region.StartLine - 1, 0);

            int currentLineOffset = document.ConvertPositionToOffset(propertyStartPosition);
            // Takes the text before the property on its first line as the indentation prefix. A
            // property at column 9 yields 8 characters.
            string insertContent = document.GetText(currentLineOffset, identifierCachedProperty.Region.StartColumn - 1);

            int identifierCachedPropertyAccessorMethodsEndLineDif = 0;
            // A null TextDocument tells CreateAccessorMethodsCode to use the parsed regions as
            // they are, with no end-of-line extension.
            string accessorMethodsCode = CreateAccessorMethodsCode(null, insertContent, identifierCachedProperty.ProjectFile, identifierCachedProperty,
                identifierCachedGetAccessorMethod, identifierCachedSetAccessorMethod, out identifierCachedPropertyAccessorMethodsEndLineDif);
            // The new code's line count is its line breaks minus 2.
            int accessorMethodsCodeLinesCount = SaveDocumentSyntaxEditorHelper.CountLineBreaks(accessorMethodsCode) - 2;

            // Inserts at the end of the converted property's region.
            SaveDocumentSyntaxEditorHelper.InsertTextAtLineColumn(document, accessorMethodsCode,
                identifierCachedProperty.Region.EndLine, identifierCachedProperty.Region.EndColumn);

            // Cloned so the edit does not change the property's declaration identifier region.
            IRegion deleteRegion = identifierCachedProperty.DeclarationIdentifier.Region.Clone();
            deleteRegion.StartColumn = 1;
            deleteRegion.EndLine = identifierCachedProperty.Region.EndLine;
            deleteRegion.EndColumn = identifierCachedProperty.Region.EndColumn;

            // Deletes from column 1 of the declaration line to column 1 of the line two below the
            // property's end line.
            SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(document, deleteRegion.StartLine, deleteRegion.StartColumn, deleteRegion.EndLine + 2, 1);

            // The declaration's entry now spans from the property's start line, column 1, through
            // the lines of the generated methods.
            regionList[identifierCachedPropertyActualRegion].StartLine = identifierCachedProperty.Region.StartLine;
            regionList[identifierCachedPropertyActualRegion].StartColumn = 1;
            regionList[identifierCachedPropertyActualRegion].EndLine = identifierCachedProperty.Region.StartLine + accessorMethodsCodeLinesCount + 1;
            regionList[identifierCachedPropertyActualRegion].EndColumn = 1;

            int lengthDifference = accessorMethodsCodeLinesCount - (deleteRegion.EndLine - deleteRegion.StartLine);
            SaveDocumentSyntaxEditorHelper.ShiftRegionLines(lengthDifference, regionCounter, regionList);
        }

        /// <summary>
        /// Builds the text of the replacement methods. It may start with a backing field, then the
        /// getter, then the setter, separated by line breaks, and Visual Basic gets a trailing line
        /// break. Accessor bodies are copied from the property's get and set blocks. The out value
        /// is the line count up to the end of the getter plus 2 for C# or 1 otherwise, and it stays
        /// 0 when there is no getter.
        /// </summary>
        private string CreateAccessorMethodsCode(TextDocument textDocument, string insertContent, IProjectFile projectFile, IProperty identifierCachedProperty,
            IMethod identifierCachedGetAccessorMethod, IMethod identifierCachedSetAccessorMethod, out int identifierCachedPropertyAccessorMethodsEndLineDif)
        {
            // Set first so the out value is 0 on every path that produces no getter.
            identifierCachedPropertyAccessorMethodsEndLineDif = 0;
            string accessorContent = string.Empty;
            EditPoint editPoint = null;
            try
            {
                // The preview path passes null, so no COM edit point is created.
                if (textDocument != null)
                {
                    editPoint = textDocument.StartPoint.CreateEditPoint();
                }

                // The ambience for the file's language turns types and methods into source text.
                AmbienceReflectionDecorator currentAmbience = AmbienceService.CurrentAmbience(projectFile);

                // True only for C# when a wanted accessor has no matching block in the property.
                // The generated methods then read and write a new private field.
                bool createVBPrivateField = projectFile.Project.Language == ProjectLanguage.CSharp &&
                    ((identifierCachedGetAccessorMethod != null && identifierCachedProperty.GetBlock == null) ||
                    (identifierCachedSetAccessorMethod != null && identifierCachedProperty.SetBlock == null));


                string vbPrivateFieldName = string.Empty;
                if (createVBPrivateField)
                {
                    // Field name: property name with its first character lowercased, prefixed by
                    // two underscores. Count becomes __count.
                    StringBuilder vbPrivateFieldNameBuilder = new StringBuilder(identifierCachedProperty.Name);
                    vbPrivateFieldNameBuilder[0] = System.Char.ToLower(vbPrivateFieldNameBuilder[0], System.Globalization.CultureInfo.InvariantCulture);
                    vbPrivateFieldName = string.Concat("__", vbPrivateFieldNameBuilder.ToString());

                    string convertedVBPrivateFieldReturnType = currentAmbience.Convert(identifierCachedProperty.ReturnType,
                        identifierCachedProperty.Unit);

                    if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        // C# field declaration followed by a blank line, for example "private int
                        // __count;".
                        accessorContent = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "private {0} {1};{2}", convertedVBPrivateFieldReturnType, 
                            vbPrivateFieldName, string.Concat(Environment.NewLine, Environment.NewLine));
                    }
                    else if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                    {
                        // Visual Basic form, in the order Private name As type.
                        accessorContent = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Private {1} As {0}{2}", 
                            convertedVBPrivateFieldReturnType, vbPrivateFieldName, 
                            string.Concat(Environment.NewLine, Environment.NewLine));
                    }
                }                

                if (identifierCachedGetAccessorMethod != null)
                {
                    string getMethodContent = string.Empty;

                    // With no get block, the getter body stays empty unless the backing-field case
                    // fills it.
                    if (identifierCachedProperty.GetBlock != null)
                    {
                        // Cloned so widening the end column does not change the parsed block.
                        IRegion getRegion = identifierCachedProperty.GetBlock.Region.Clone();

                        if (editPoint != null &&
                            projectFile.Project.Language == ProjectLanguage.CSharp)
                        {
                            editPoint.MoveToLineAndOffset(getRegion.EndLine, getRegion.EndColumn);

                            // When the get block ends on a different line than the property, its
                            // end column is moved to the end of that line.
                            if (getRegion.EndLine != identifierCachedProperty.Region.EndLine)
                            {
                                editPoint.EndOfLine();
                                getRegion.EndColumn = editPoint.LineCharOffset;
                            }
                        }                        

                        // Braces anywhere in the text trigger trimming. FindMethodContent then
                        // drops the first and last characters and the whitespace next to them.
                        getMethodContent = FileUtilityService.GetProjectItemIDERegionContent(projectFile, getRegion);

                        if (getMethodContent.Contains("{"))
                        {
                            if (getMethodContent.Contains("}"))
                            {
                                getMethodContent = FindMethodContent(getMethodContent);
                            }
                        }
                    }

                    if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        if (createVBPrivateField)
                        {
                            // The backing-field body replaces any copied text, giving return
                            // __count;.
                            getMethodContent =string.Concat("return ", vbPrivateFieldName, ";");
                        }

                        accessorContent = string.Concat(accessorContent,
                            currentAmbience.ConvertToMethod(identifierCachedGetAccessorMethod, getMethodContent,
                            insertContent));
                    }
                    else
                    {
                        // Visual Basic: when the property implements an interface member, the
                        // method is generated with its modifiers and the interface qualifier.
                        string interfaceImplementationQualifier = FindInterfaceImplementationQualifier(identifierCachedProperty, identifierCachedGetAccessorMethod);
                        if (interfaceImplementationQualifier != null &&
                            interfaceImplementationQualifier.Length > 0)
                        {                                
                            accessorContent = string.Concat(accessorContent, currentAmbience.ConvertToMethod(identifierCachedGetAccessorMethod,
                               identifierCachedGetAccessorMethod.Modifiers, getMethodContent, insertContent, interfaceImplementationQualifier));
                        }
                        else
                        {
                            accessorContent = string.Concat(accessorContent, 
                                currentAmbience.ConvertToMethod(identifierCachedGetAccessorMethod, getMethodContent, insertContent));
                        }
                    }
                    
                    // Counts the line breaks in the field plus the getter, then adds the separator
                    // lines that come before the setter. Four line breaks in C# give 6.
                    identifierCachedPropertyAccessorMethodsEndLineDif = FindRowCount(accessorContent);
                    if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        identifierCachedPropertyAccessorMethodsEndLineDif = identifierCachedPropertyAccessorMethodsEndLineDif + 2;
                    }
                    else
                    {
                        identifierCachedPropertyAccessorMethodsEndLineDif = identifierCachedPropertyAccessorMethodsEndLineDif + 1;
                    }
                }

                if (identifierCachedSetAccessorMethod != null)
                {
                    // When a getter or field was written, a line break is added unless the
                    // property is interface content. The concatenation below adds one more line
                    // break before the setter.
                    if (accessorContent.Length > 0)
                    {
                        if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                        {
                            if (!identifierCachedProperty.InterfaceContent)
                            {
                                accessorContent = string.Concat(accessorContent, Environment.NewLine);
                            }
                        }
                        else
                        {
                            if (!identifierCachedProperty.InterfaceContent)
                            {
                                accessorContent = string.Concat(accessorContent, Environment.NewLine);
                            }
                        }                        
                    }
                    else
                    {
                        // With nothing written yet, the setter text starts after a single line
                        // break.
                        accessorContent = Environment.NewLine;
                    }

                    string setMethodContent = string.Empty;

                    // With no set block, the setter body stays empty unless the backing-field case
                    // fills it.
                    if (identifierCachedProperty.SetBlock != null)
                    {
                        IRegion setRegion = identifierCachedProperty.SetBlock.Region.Clone();

                        if (editPoint != null)
                        {
                            editPoint.MoveToLineAndOffset(setRegion.EndLine, setRegion.EndColumn);
                            editPoint.EndOfLine();
                        }
                        setRegion.EndColumn = setRegion.EndColumn;

                        // The set block's text is read at its parsed region.
                        setMethodContent = FileUtilityService.GetProjectItemIDERegionContent(projectFile, setRegion);

                        if (setMethodContent.Contains("{"))
                        {
                            if (setMethodContent.Contains("}"))
                            {
                                setMethodContent = FindMethodContent(setMethodContent);
                            }
                        }
                    }

                    if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        if (createVBPrivateField)
                        {
                            // The backing-field body assigns the parameter, giving __count =
                            // value;.
                            setMethodContent = string.Concat(vbPrivateFieldName, " = value;");                            
                        }

                        accessorContent = string.Concat(accessorContent, Environment.NewLine, 
                            currentAmbience.ConvertToMethod(identifierCachedSetAccessorMethod, setMethodContent, insertContent));
                    }
                    else
                    {
                        // Visual Basic setters also carry the interface qualifier when the
                        // property implements an interface member.
                        string interfaceImplementationQualifier = FindInterfaceImplementationQualifier(identifierCachedProperty, identifierCachedSetAccessorMethod);

                        if (interfaceImplementationQualifier != null &&
                            interfaceImplementationQualifier.Length > 0)
                        {
                            accessorContent = string.Concat(accessorContent, Environment.NewLine, currentAmbience.ConvertToMethod(identifierCachedSetAccessorMethod,
                               identifierCachedSetAccessorMethod.Modifiers, setMethodContent, insertContent, interfaceImplementationQualifier));
                        }
                        else
                        {                            
                            accessorContent = string.Concat(accessorContent, Environment.NewLine, 
                                currentAmbience.ConvertToMethod(identifierCachedSetAccessorMethod, setMethodContent, insertContent));
                        }
                    }
                }

                // Visual Basic output ends with an extra line break.
                if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                {
                    accessorContent = string.Concat(accessorContent, Environment.NewLine);
                }
            }
            finally
            {
                // Released even when building the text throws. The method then throws without a
                // result.
                MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
            }

            return accessorContent;
        }

        /// <summary>
        /// Counts the occurrences of Environment.NewLine. Each search resumes one character past
        /// the last match. "a\r\nb\r\n" gives 2, and text with no line break gives 0.
        /// </summary>
        private static int FindRowCount(string text)
        {
            int rowCounter = 0;

            int index = 0;
            int lastIndex = text.IndexOf(Environment.NewLine, index);

            while (lastIndex >= 0)
            {
                lastIndex = lastIndex + 1;
                lastIndex = text.IndexOf(Environment.NewLine, lastIndex);
                rowCounter = rowCounter + 1;
            }
            return rowCounter;
        }

        /// <summary>
        /// Drops the first and last characters (the braces) and then the spaces, CR and LF next to
        /// them. Tabs are kept. For "{ return x; }", i stops at index 2, j backs up from 11 to the
        /// ';' at 10 and becomes 11, and the result is "return x;".
        /// </summary>
        private string FindMethodContent(string accessorText)
        {
            StringBuilder accessorBuilder = new StringBuilder(accessorText);
            int lastIndexer = accessorBuilder.Length - 1;

            // Scanning starts after the first character and stops before the last, so those two
            // characters are always dropped.
            int i = 1;
            int j = lastIndexer - 1;
            for (i = 1; i < j; i++)
            {
                if (accessorBuilder[i] != ' ' &&
                    accessorBuilder[i] != '\r' &&
                    accessorBuilder[i] != '\n')
                {
                    break;
                }
            }

            for (; j > i; j--)
            {
                if (accessorBuilder[j] != ' ' &&
                    accessorBuilder[j] != '\r' &&
                    accessorBuilder[j] != '\n')
                {
                    // j moves one past the last kept character so it works as an exclusive end for
                    // Substring.
                    j = j + 1;
                    break;
                }
            }

            return accessorText.Substring(i, j - i);
        }

        /// <summary>
        /// Passing null names makes both method names come from SuggestCorrectedSnippetHelper.
        /// </summary>
        public static void CreateMethodsFromProperty(IProperty property, out IMethod getMethod, out IMethod setMethod)
        {
            CreateMethodsFromProperty(property, null, null, out getMethod, out setMethod);
        }

        /// <summary>
        /// Creates virtual IMethod objects for the property's accessors through the parser service.
        /// No source text is produced. getMethod is set only when the property can be read, and
        /// setMethod only when it can be written. A null name is replaced by a suggested unique
        /// name.
        /// </summary>
        private static void CreateMethodsFromProperty(IProperty property, string getMethodNewName, string setMethodNewName, 
            out IMethod getMethod, out IMethod setMethod)
        {
            getMethod = null;
            setMethod = null;

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (property.CanGet)
            {
                TalreLio.CodeObjectModel.Reflection.MemberModifiers modifiers = property.Modifiers;
                // XOR flips the ReadOnly bit of the property's modifiers for the getter.
                if (property.IsReadonly)
                {
                    modifiers = modifiers ^ MemberModifiers.ReadOnly;
                }

                // In Visual Basic, explicit Get modifiers replace the property's modifiers.
                if (property.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
                {
                    if (property.GetModifiers != MemberModifiers.None)
                    {
                        modifiers = property.GetModifiers;
                    }
                }

                if (getMethodNewName == null)
                {
                    getMethodNewName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForGetAccessor(property);
                }

                // The getter takes the property's type and its declaration parameters.
                getMethod = parserService.CreateVirtualMethod(property.ProjectFile, null, property.Parent, modifiers,
                    property.ReturnType, getMethodNewName, property.DeclarationParameters);
            }

            if (property.CanSet)
            {
                IParameter virtualValueParameter = null;
                // A property with parameters uses its first parameter's type, modifier and name
                // for the setter's single parameter. Otherwise the parameter is value, of the
                // property's type.
                if (property.Parameters.Count > 0)
                {
                    IParameter propertyParameter = property.Parameters[0];

                    virtualValueParameter = parserService.CreateVirtualParameter(null, propertyParameter.ReturnType,
                        propertyParameter.Modifier, propertyParameter.FullyQualifiedName);
                }
                else
                {
                    virtualValueParameter = parserService.CreateVirtualParameter(null, property.ReturnType, 0, "value");
                }

                // The setter returns System.Void and takes exactly one parameter.
                IReturnType returnType = parserService.CreateVirtualReturnType("System.Void", new int[0], 0);
                ParameterCollection parameters = new ParameterCollection(1);
                parameters.Add(virtualValueParameter);

                TalreLio.CodeObjectModel.Reflection.MemberModifiers modifiers = property.Modifiers;

                // The flag is tested before the XOR, so the XOR can only remove NotOverridable.
                if ((modifiers & MemberModifiers.NotOverridable) == MemberModifiers.NotOverridable)
                {
                    modifiers = modifiers ^ MemberModifiers.NotOverridable;
                }

                if (property.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
                {
                    // In Visual Basic, explicit Set modifiers replace the property's modifiers,
                    // including the NotOverridable handling above.
                    if (property.SetModifiers != MemberModifiers.None)
                    {
                        modifiers = property.SetModifiers;
                    }
                }

                if (setMethodNewName == null)
                {
                    setMethodNewName = SuggestCorrectedSnippetHelper.GetMethodUniqueNameForSetAccessor(property);
                }

                setMethod = parserService.CreateVirtualMethod(property.ProjectFile, null, property.Parent, modifiers,
                    returnType, setMethodNewName, parameters);
            }
        }

        /// <summary>
        /// Returns the assignment whose left side contains this identifier, or null for a read. The
        /// search starts at the identifier's parent expression. A definition that is an
        /// IMemberChild disables the Unknown-type step in UpperAssignmentExpression. In Visual
        /// Basic, an assignment whose nearest statement is a loop, Lock, Using or With returns
        /// null, so it is treated as a read.
        /// </summary>
        private static IExpression GetAssignmentExpression(IIdentifier identifier)
        {
            IExpression assignmentExpression = identifier.Parent as IExpression;
            if (identifier.Definition != null)
            {
                if (identifier.Definition is IMemberChild)
                {
                    assignmentExpression = UpperAssignmentExpression(assignmentExpression,
                        false);
                }
                else
                {
                    assignmentExpression = UpperAssignmentExpression(assignmentExpression,
                        true);
                }
            }
            else
            {
                assignmentExpression = UpperAssignmentExpression(assignmentExpression, true);
            }

            if (assignmentExpression != null)
            {
                // The enclosing member is only needed to find the language. With no member found,
                // the assignment is returned as is.
                IMember parentMember = GetMemberFromExpression(assignmentExpression);
                if (parentMember != null)
                {
                    // Visual Basic assignments inside loop or block statements are not converted
                    if (parentMember.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
                    {
                         // Visual Basic assignments inside these statements are treated as reads.
                         if (!IsAssignmentInWhileOrSolverStatement(assignmentExpression))
                        {
                            return assignmentExpression;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return assignmentExpression;
                    }
                }

                return assignmentExpression;
            }

            return null;
        }

        /// <summary>
        /// Climbs from a name or member-access expression to an enclosing Assignment. An Invocation
        /// is first replaced by its first inner expression. The parent must be an Invocation. In C#
        /// one more enclosing Invocation is absorbed, then an optional TypeReference, then an
        /// optional Invocation. The result is returned only when the next parent is an Assignment
        /// whose first inner expression is the expression reached. Every other shape gives null.
        /// </summary>
        private static IExpression UpperAssignmentExpression(IExpression expression, bool findAssignment)
        {
            if (expression != null)
            {
                #region Inner invocation parentheses search

                if (expression != null)
                {
                    if (expression.ExpressionType == ExpressionType.Invocation)
                    {
                        if (expression.InnerExpressions != null)
                        {
                            if (expression.InnerExpressions.Count > 0)
                            {
                                expression = expression.InnerExpressions[0];
                            }
                        }
                    }
                }

                #endregion

                // Only simple names and member access are climbed from. Unknown expressions are
                // climbed from only when findAssignment is true.
                if (expression.ExpressionType == ExpressionType.SimpleName ||
                    expression.ExpressionType == ExpressionType.MemberAccess ||
                    ((findAssignment)
                    && (expression.ExpressionType == ExpressionType.Unknown
                    || expression.ExpressionType == ExpressionType.Unknown))
                    )
                {
                    expression = expression.Parent as IExpression;
                    if (expression != null)
                    {
                        if (expression.ExpressionType == ExpressionType.Invocation)
                        {
                            IExpression upperExpression = null;

                            
                            // C# only: an extra enclosing Invocation is absorbed before the
                            // generic checks.
                            if (expression.Unit.Project.Language == ProjectLanguage.CSharp)
                            {
                                upperExpression = expression.Parent as IExpression;
                                if (upperExpression != null)
                                {
                                    if (upperExpression.ExpressionType == ExpressionType.Invocation)
                                    {
                                        expression = upperExpression;
                                        upperExpression = expression.Parent as IExpression;
                                    }
                                }
                            }

                            upperExpression = expression.Parent as IExpression;
                            if (upperExpression != null)
                            {
                                if (upperExpression.ExpressionType == ExpressionType.TypeReference)
                                {
                                    expression = upperExpression;
                                    upperExpression = expression.Parent as IExpression;
                                }
                            }

                            if (upperExpression != null)
                            {
                                if (upperExpression.ExpressionType == ExpressionType.Invocation)
                                {
                                    expression = upperExpression;
                                    upperExpression = expression.Parent as IExpression;
                                }
                            }

                            if (upperExpression != null)
                            {
                                // The identifier's expression must be the left side. When it
                                // appears on the right, the result is null and the use is treated
                                // as a read.
                                if (upperExpression.ExpressionType == ExpressionType.Assignment)
                                {
                                    // The expression must be the left side of the assignment
                                    if (object.Equals(upperExpression.InnerExpressions[0], expression))
                                    {
                                        return upperExpression;
                                    }
                                }
                            }
                        }
                    }

                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks up through parent expressions to the nearest statement. It returns true only when
        /// that statement is While, For, ForEach, Lock, Using or With. Any other statement, or a
        /// parent that is neither a statement nor an expression, gives false. Outer statements are
        /// never examined.
        /// </summary>
        private static bool IsAssignmentInWhileOrSolverStatement(IExpression expression)
        {
            object parentObject = expression.Parent;
            while (parentObject != null)
            {
                IStatement statement = parentObject as IStatement;
                if (statement != null)
                {
                    if (statement.StatementType == StatementType.While ||
                        statement.StatementType == StatementType.For ||
                        statement.StatementType == StatementType.ForEach ||
                        statement.StatementType == StatementType.Lock ||
                        statement.StatementType == StatementType.Using ||
                        statement.StatementType == StatementType.With)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    IExpression exp = parentObject as IExpression;
                    if (exp != null)
                    {
                        parentObject = exp.Parent;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks up the expression parents. A statement gives its Member, a local variable gives
        /// its Parent, and a member gives itself. A parent of any other non-expression type ends
        /// the walk with null.
        /// </summary>
        private static IMember GetMemberFromExpression(IExpression expression)
        {
            IExpression currentExp = expression;
            while (currentExp != null && currentExp.Parent != null)
            {
                if (currentExp.Parent is IStatement)
                {
                    return ((IStatement)currentExp.Parent).Member;
                }
                else if (currentExp.Parent is ILocalVariable)
                {
                    return ((ILocalVariable)currentExp.Parent).Parent;
                }
                else if (currentExp.Parent is IMember)
                {
                    return (IMember)currentExp.Parent;
                }
                else
                {
                    currentExp = currentExp.Parent as IExpression;
                    continue;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the right-side region of an Assignment with at least two inner expressions, or
        /// null.
        /// </summary>
        private static IRegion FindAssignmentStatementRightInnerExpressionRegion(IProjectFile projectFile, IExpression assignmentExpression)
        {
            IRegion regionToInsert = null;
            if (assignmentExpression.ExpressionType == ExpressionType.Assignment)
            {
                if (assignmentExpression.InnerExpressions != null)
                {
                    if (assignmentExpression.InnerExpressions.Count > 1)
                    {
                        // TestObject.Test = value;                        
                        regionToInsert = assignmentExpression.InnerExpressions[1].Region;                        
                    }
                }
            }

            return regionToInsert;
        }

        /// <summary>
        /// Takes the text of the property's Implements clause and drops its last dot-separated
        /// part. IFoo.Bar gives IFoo, and Ns.IFoo.Bar gives Ns.IFoo. Text without a dot is returned
        /// unchanged, and with no clause the result is the empty string.
        /// </summary>
        private string FindInterfaceImplementationQualifier(IProperty property, IMethod method)
        {
            string interfaceImplementationQualifier = string.Empty;
            if (property.ImplementsIdentifiers != null)
            {
                interfaceImplementationQualifier = property.ImplementsIdentifiers.ToString();
                if (interfaceImplementationQualifier != null)
                {
                    if (interfaceImplementationQualifier.Length > 0)
                    {
                        string[] tokens = interfaceImplementationQualifier.Split(new char[] { '.' });
                        if (tokens != null)
                        {
                            if (tokens.Length > 1)
                            {
                                interfaceImplementationQualifier =  string.Join(".", tokens, 0, tokens.Length - 1);
                            }
                        }
                    }
                }
            }

            return interfaceImplementationQualifier;
        }

        #endregion        

        #region IDisposable Members

        /// <summary>
        /// Only a disposing call releases anything. The base class is disposed first, then the
        /// references to the model objects, services and output list are dropped, so the command
        /// cannot run again afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                base.Dispose(disposing);
                this.getAccesorMethod = null;
                this.setAccesorMethod = null;
                this.cachedProperty = null;
                this.projectFile = null;
                projectFileSortedRegionsDictionary = null;
                ambienceAddInService = null;
                outputViewService = null;
                _outputRowList = null;
            }
        }

        #endregion        
    }
    
}
