using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Commands
{
    /// <summary>
    /// <b>
    /// The save method to property command class.
    /// </b>
    /// </summary>
    public sealed class SaveMethodToPropertyCommand : AbstractCommand
    {
        #region Fields (12)

        private IMethod method;
        private IProperty property;
        private ProjectFileSortedRegionsDictionary projectFileRegionsList;
        private Hashtable memberRegionsTable;
        private Hashtable memberIdentifierTable;
        private int insertedLineNumber = 0;
        private string insertedPropertyContents = string.Empty;
        private IRegion methodDeclarationRegion;
        private bool propertyCreated = false;
        private IAmbienceAddInService ambienceAddInService;
        private OutputViewService outputViewService;
        private StringCollection fileNamesCollection = new StringCollection();

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveMethodToPropertyCommand"/> class
        ///	with the specified method, property, and the list of projects in the solution.
        /// </summary>
        /// <param name="method">A method element.</param>
        /// <param name="property">A property element.</param>
        public SaveMethodToPropertyCommand(IMethod method, IProperty property, ProjectFileSortedRegionsDictionary projectFileIdentifierList, Hashtable memberRegionsTable, Hashtable memberIdentifierTable)
        {
            this.method = method;
            this.property = property;
            this.projectFileRegionsList = projectFileIdentifierList;
            this.memberRegionsTable = memberRegionsTable;
            this.memberIdentifierTable = memberIdentifierTable;

            // The region is cloned so that widening it below does not move the method's own
            // declaration identifier region.
            methodDeclarationRegion = method.DeclarationIdentifier.Region.Clone();
            methodDeclarationRegion.StartColumn = 1;
            // The removal region starts at column 1 of the declaration line and ends at column 1
            // two lines past the method's last line. So the whole method text goes, plus the empty
            // line the property's first line break leaves after it (the property starts on line 22).
            // For a method on lines 10 to 20, the region runs from 10:1 to 22:1.
            methodDeclarationRegion.EndLine = method.Region.EndLine + 2;
            methodDeclarationRegion.EndColumn = 1;

            // Both services are resolved once here and reused by every edit. Run resolves a local
            // ambience service of its own, which hides this field inside Run only.
            ambienceAddInService = (IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            outputViewService = (OutputViewService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(OutputViewService));
        }

        #endregion Constructors

        #region Methods (11)

        // Public Methods (2) 

        /// <summary>
        /// Performs a "Save Method To Property" operation.
        /// </summary>
        public override void Run()
        {
            outputViewService.Clear();
            outputViewService.AddRow("\n  ------ Method To Property operation started: ------\n\n");

            // get the file in which is the method to convert
            IProjectFile mainProjectFile = method.ProjectFile;

            IBackupService backupService = (IBackupService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IBackupService));
            // The backup has to be taken before any document is touched. Both failure paths hand
            // it back to UndoAndPop to roll the files back.
            backupService.Backup(mainProjectFile, this.projectFileRegionsList, HistoryItemOperation.MethodToProperty);

            IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
            IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IAmbienceAddInService));

            IUndoContextService undoService = (IUndoContextService)Core.Services.ServiceManager.Services.GetService(typeof(IUndoContextService));

            EnvDTE.TextDocument textDocument = null;
            // This flag becomes true just before the first text is deleted or inserted. UndoAndPop
            // receives it, so rollback can tell whether any document was changed at all.
            bool saveSucceded = false;

            try
            {
                // set the property contents
                SetInsertedPropertyContents(string.Empty);

                if (this.projectFileRegionsList != null)
                {
                    if (this.projectFileRegionsList.Count > 0)
                    {
                        int projectFilesDictionaryCount = this.projectFileRegionsList.Count;
                        for (int j = 0; j < projectFilesDictionaryCount; j++)
                        {
                            // get the next item, which is the project file and its region collection
                            ProjectFileSortedRegions currentDictionary = this.projectFileRegionsList[j];
                            // get the project file
                            IProjectFile currentProjectFile = currentDictionary.ProjectFile;
                            // get the region collection
                            RegionCollection foundRegions = currentDictionary.SortedRegions;

                            if (foundRegions != null)
                            {
                                if (foundRegions.Count > 0)
                                {
                                    try
                                    {
                                        // get the opened textDocument
                                        textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(currentProjectFile);

                                        if (textDocument != null)
                                        {
                                            // In the method's own file, this call may also insert
                                            // the property and remove the method. When that
                                            // happens, propertyCreated is set and the block
                                            // further down does nothing.
                                            ModifyMethodInvocations(currentProjectFile, textDocument, foundRegions, ref saveSucceded);

                                            // also, parse the file so its information will be saved - the ParseFile method of the IParserService
                                            // will parse the document, and save its information in the parser cache
                                            try
                                            {
                                                // The file is registered with the undo context
                                                // before it is re-parsed. A parser failure is only
                                                // logged, so the remaining files are still
                                                // processed.
                                                undoService.AddFile(currentProjectFile);
                                                IParseInformation parseInformation = parserService.ParseFile(currentProjectFile);
                                            }
                                            catch (ParserException ex)
                                            {
                                                IHandledExceptionService exception = (IHandledExceptionService)Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                                                exception.LogExceptionHandler(ex);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // The COM text document is released for every file, even
                                        // when editing throws. The variable is set to null again,
                                        // so the next file starts clean.
                                        MemoryUtil.ReleaseComObject(ref textDocument);
                                    }
                                }
                            }
                        }
                    }
                }

                // if the method hasn't been replaced with the property yet
                if (!this.propertyCreated)
                {
                    // then replace them 
                    try
                    {
                        try
                        {
                            textDocument = ambienceAddInService.GetTextDocument(mainProjectFile);

                            // insert the property after the method definition
                            CreatePropertyInTextDocument(mainProjectFile, textDocument, ref saveSucceded);

                            // remove the method definition
                            RemoveMethodInTextDocument(mainProjectFile, textDocument, ref saveSucceded);

                            // also, parse the file so its information will be saved - the ParseFile method of the IParserService
                            // will parse the document, and save its information in the parser cache
                            undoService.AddFile(mainProjectFile);
                            IParseInformation parseInformation = parserService.ParseFile(mainProjectFile);
                        }
                        catch (ParserException ex)
                        {
                            IHandledExceptionService exception = (IHandledExceptionService)Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            exception.LogExceptionHandler(ex);
                        }
                    }
                    finally
                    {
                        MemoryUtil.ReleaseComObject(ref textDocument);
                    }
                }

                // The collected per-change lines are flushed only after all edits. That way they
                // appear together at the end of the output window.
                outputViewService.FlushOutputText(fileNamesCollection);

                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Method To Property operation was done successfully.\n");
                outputViewService.ActivateOutputPanes(true);
            }
            catch (Core.Services.SaveCanceledException ex)
            {
                IMessageService messageService = (IMessageService)Core.Services.ServiceManager.Services.GetService(typeof(IMessageService));
                messageService.ShowExclamation(ex.Message, Core.Constants.ApplicationName);

                outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  warning: {0}\n", ex.Message));

                backupService.UndoAndPop(saveSucceded);
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Method To Property operation failed\n");
                outputViewService.ActivateOutputPanes(false);
            }
            catch (Exception ex)
            {
                IHandledExceptionService exception = (IHandledExceptionService)Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exception.LogExceptionHandler(ex);

                outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", ex.Message));

                backupService.UndoAndPop(saveSucceded);
                outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Method To Property operation failed\n");
                outputViewService.ActivateOutputPanes(false);

            }
        }

        /// <summary>
        /// Shows a preview of the operation to be performed.
        /// </summary>
        /// <param name="document">Target document where the operation will be performed.</param>
        /// <param name="regionList">List of regions to be changed.</param>
        public void RunForPreview(ActiproSoftware.SyntaxEditor.Document document, IProjectFile projectFile, RegionListDictionary regionList)
        {
            // Preview edits only the in-memory SyntaxEditor document and the regionList positions.
            // Nothing is written to the project files. Errors are logged and swallowed.
            try
            {
                // find the method invocation regions that belong to the previewed project file
                RegionCollection invocationRegions = null;
                if (projectFileRegionsList != null)
                {
                    if (projectFileRegionsList.Count > 0)
                    {
                        int projectFilesDictionaryCount = projectFileRegionsList.Count;
                        for (int i = 0; i < projectFilesDictionaryCount; i++)
                        {
                            // get the next item, which is the project file and its region collection
                            ProjectFileSortedRegions currentDictionary = projectFileRegionsList[i];

                            // compare the project files, and take the region list of the previewed file
                            if (object.Equals(projectFile, currentDictionary.ProjectFile))
                            {
                                invocationRegions = currentDictionary.SortedRegions;
                                break;
                            }
                        }
                    }
                }

                // try to determine if the file is the same file, where the method is also defined
                bool regionsFromTheSameFile = object.Equals(projectFile, method.ProjectFile);
                // keep a reference on the method declaration region for faster comparing
                IRegion methodDeclarationRegion = method.DeclarationIdentifier.Region;

                if (invocationRegions != null)
                {
                    if (invocationRegions.Count > 0)
                    {
                        int invocationRegionsCount = invocationRegions.Count;
                        // walk the regions from the end, so the earlier regions keep their positions
                        for (int i = invocationRegionsCount - 1; i >= 0; i--)
                        {
                            if (invocationRegions[i] != null)
                            {
                                // if they are in the same file as the method
                                if (regionsFromTheSameFile)
                                {
                                    // check if this region is the method declaration and the property wasn't created yet
                                    if (object.Equals(invocationRegions[i], methodDeclarationRegion) &&
                                        !propertyCreated)
                                    {
                                        // When the declaration region is reached, the method is
                                        // swapped for the property and the loop moves on to the
                                        // next region. The name replacement below is skipped for
                                        // it.
                                        this.ShowPreview(document, invocationRegions[i], i, regionList);
                                        continue;
                                    }
                                }

                                // get the invocation expression of the property 'id'
                                IIdentifier propertyInvocationEntry = null;
                                if (memberIdentifierTable.Contains(invocationRegions[i]))
                                {
                                    propertyInvocationEntry = (IIdentifier)memberIdentifierTable[invocationRegions[i]];
                                }
                                if (propertyInvocationEntry != null)
                                {
                                    IExpression invocation = propertyInvocationEntry.GetInvocationExpression();
                                    if (invocation != null)
                                    {
                                        // get the region of the method invocation
                                        IRegion invocationRegion = invocation.Region.Clone();
                                        // set the start of the invocation as the end of the target
                                        invocationRegion.StartLine = invocation.InnerExpressions[0].Region.EndLine;
                                        invocationRegion.StartColumn = invocation.InnerExpressions[0].Region.EndColumn;

                                        // get the invocation arguments, to pass them to the property
                                        string invocationArguments = FileUtilityService.GetProjectItemIDERegionContent(projectFile, invocation.InnerExpressions[1].Region);

                                        // remove the method invocation
                                        SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(document, invocationRegion.StartLine, invocationRegion.StartColumn, invocationRegion.EndLine, invocationRegion.EndColumn);
                                        // because we removed the invocation above, we should fix the indexes
                                        SaveDocumentSyntaxEditorHelper.ShiftRegionLines(invocationRegion.EndLine - invocationRegion.StartLine, i, regionList);

                                        int columnOffset = 0;
                                        // For a multi-line call, the text that follows on the end
                                        // line now starts at column 1. It shifts left by EndColumn
                                        // - 1. For a one-line call, it shifts left by the width
                                        // that was removed. For example, deleting columns 10 to 15
                                        // gives an offset of -5.
                                        if ((invocationRegion.EndLine - invocationRegion.StartLine) > 0)
                                        {
                                            columnOffset = -(invocationRegion.EndColumn - 1);
                                        }
                                        else
                                        {
                                            columnOffset = -(invocationRegion.EndColumn - invocationRegion.StartColumn);
                                        }

                                        SaveDocumentSyntaxEditorHelper.UpdateIdentifierColumn(invocationRegion.EndLine, columnOffset, invocationRegions[i], i, regionList);

                                        // put back the invocation expression, but without the parenthesis, just it's arguments - we should  
                                        // pass them to the property
                                        if (invocationArguments.Trim().Length > 0)
                                        {
                                            SaveDocumentSyntaxEditorHelper.InsertTextAtLineColumn(document, " = " + invocationArguments, invocationRegion.StartLine, invocationRegion.StartColumn);
                                        }
                                    }
                                }

                                // replace the region's line with the property identifier - every method invocation is changed to a property invocation
                                // with no arguments, just the name replaced
                                SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(document, property.Name, invocationRegions[i].StartLine, invocationRegions[i].StartColumn, invocationRegions[i].EndLine, invocationRegions[i].EndColumn);
                                // because we replaced the name above, and maybe more than one line, because the region can span more that one line,
                                // we should fix the indexes 
                                SaveDocumentSyntaxEditorHelper.ShiftRegionsAfterInsert(property.Name, invocationRegions[i], i, regionList);
                            }
                        }
                    }
                }

                // here it will lead to a problem if the same method is used more that once, which is not likely to happen,
                // since the method is private
                if (!propertyCreated)
                {
                    if (regionsFromTheSameFile)
                    {
                        this.ShowPreview(document, invocationRegions[0], 0, regionList);
                    }
                }
            }
            catch (Exception ex)
            {
                IHandledExceptionService exception = (IHandledExceptionService)Core.Services.ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                exception.LogExceptionHandler(ex);
            }
        }

        // Private Methods (8) 

        private void ShowPreview(ActiproSoftware.SyntaxEditor.Document document, IRegion region, int index, RegionListDictionary regionList)
        {
            // read the text in front of the method on its first line, so the property gets the same indentation
            ActiproSoftware.SyntaxEditor.Position position = new ActiproSoftware.SyntaxEditor.Position(method.Region.StartLine - 1, 0);
            int offset = document.ConvertPositionToOffset(position);
            string insertLine = document.GetText(offset, method.Region.StartColumn - 1);
            // The property text is built again here with the real indentation. Because of that,
            // the line count below has to be taken after this call.
            SetInsertedPropertyContents(insertLine);

            int insertedPropertyLinesNumber = SaveDocumentSyntaxEditorHelper.CountLineBreaks(insertedPropertyContents);

            // insert the property after the method
            SaveDocumentSyntaxEditorHelper.InsertTextAtLineColumn(document, insertedPropertyContents, method.Region.EndLine, method.Region.EndColumn);

            // remove the method
            propertyCreated = true;
            SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(document, methodDeclarationRegion.StartLine, methodDeclarationRegion.StartColumn, methodDeclarationRegion.EndLine, methodDeclarationRegion.EndColumn);

            // fix the indexes - the property replaces the method, so the region now spans the property lines
            regionList[region].StartLine = method.Region.StartLine;
            regionList[region].StartColumn = 1;
            regionList[region].EndLine = method.Region.StartLine + insertedPropertyLinesNumber;
            regionList[region].EndColumn = 1;

            // This is the net change in line count: property lines minus the lines of the removed
            // method region. The regions after this one are shifted by that amount. For example, a
            // 6-line property replacing an 8-line region gives -2.
            insertedPropertyLinesNumber -= methodDeclarationRegion.EndLine - methodDeclarationRegion.StartLine;

            // fix the indexes - shift the following regions by the difference between the property lines
            // and the removed method lines
            SaveDocumentSyntaxEditorHelper.ShiftRegionLines(insertedPropertyLinesNumber, index, regionList);
        }

        private void ModifyMethodInvocations(IProjectFile projectFile, EnvDTE.TextDocument textDocument, RegionCollection foundRegions, ref bool saveSucceded)
        {
            // get method declaration region for faster comparing
            IRegion methodDeclarationRegion = method.DeclarationIdentifier.Region;
            // try to determine if the file is the same file, where the method is also defined
            bool regionsFromTheSameFile = object.Equals(projectFile, method.ProjectFile);

            // count the lines the property adds to the file
            if (regionsFromTheSameFile)
            {
                // This only counts lines. insertedLineNumber is used to adjust the reported line
                // numbers of invocations that come after the method, while the property has not
                // been inserted yet.
                ModifyInsertedPropertyContents();
            }

            EnvDTE.TextPoint textPoint = null;
            EnvDTE.EditPoint editPoint1 = null;
            EnvDTE.EditPoint editPoint2 = null;

            try
            {
                textPoint = textDocument.StartPoint;
                editPoint1 = textPoint.CreateEditPoint();
                editPoint2 = textPoint.CreateEditPoint();

                int foundRegionsCount = foundRegions.Count;
                // walk the regions from the end, so the earlier regions keep their positions
                for (int i = foundRegionsCount - 1; i >= 0; i--)
                {
                    IRegion region = foundRegions[i];
                    if (region != null)
                    {
                        // the method declaration itself is replaced by the property
                        if (!object.Equals(region, methodDeclarationRegion))
                        {
                            // if they are in the same file as the method and the property wasn't created yet
                            if (regionsFromTheSameFile && !propertyCreated)
                            {
                                // once the regions before the method are reached, create the property now
                                if (region.CompareTo(method.Region) < 0)
                                {
                                    CreatePropertyInTextDocument(projectFile, textDocument, ref saveSucceded);
                                    RemoveMethodInTextDocument(projectFile, textDocument, ref saveSucceded);
                                }
                            }

                            int tempKeeper = 0;
                            // while the property isn't created yet in the method's file, the reported line numbers
                            // are offset by the lines the property will add
                            if (regionsFromTheSameFile && !propertyCreated)
                            {
                                tempKeeper = insertedLineNumber;
                            }
                            string text1 = string.Format(CultureInfo.CurrentCulture, "  Replaced method '{0}' invocation with property '{1}' access ...\n", method.Name, property.Name);
                            string text2 = string.Format(CultureInfo.CurrentCulture, "  Replaced method '{0}' invocation with property '{1}' access in file '{2}' at line {3}, col {4} ...", method.Name, property.Name,
                                projectFile.FullName, region.StartLine + tempKeeper, region.StartColumn);

                            // keep all the replaced lines collection output, so we can be sure they appear at the end
                            // of the output window
                            fileNamesCollection.Add(OutputViewService.PrepareOutputText(text1, projectFile.FullName, region.StartLine + tempKeeper, region.StartColumn));
                            outputViewService.AddRowWithForceTaskList(text2, projectFile.FullName, region.StartLine + tempKeeper);

                            // get the invocation expression of the property 'id'
                            IIdentifier propertyInvocationEntry = null;
                            if (memberIdentifierTable.Contains(region))
                            {
                                propertyInvocationEntry = (IIdentifier)memberIdentifierTable[region];
                            }
                            if (propertyInvocationEntry != null)
                            {
                                IExpression invocation = propertyInvocationEntry.GetInvocationExpression();
                                if (invocation != null)
                                {
                                    // get the region of the method invocation
                                    IRegion invocationRegion = invocation.Region.Clone();
                                    // set the start of the invocation as the end of the target
                                    invocationRegion.StartLine = invocation.InnerExpressions[0].Region.EndLine;
                                    invocationRegion.StartColumn = invocation.InnerExpressions[0].Region.EndColumn;

                                    // if this isn't the invocation that should be changed to property access, then break,
                                    // because the region list is sorted
                                    if (invocationRegion.CompareTo(propertyInvocationEntry.Region) < 0)
                                    {
                                        break;
                                    }

                                    // get the invocation arguments, to pass them to the property
                                    string invocationArguments = FileUtilityService.GetProjectItemIDERegionContent(projectFile, invocation.InnerExpressions[1].Region);

                                    // remove the method invocation
                                    editPoint1.MoveToLineAndOffset(invocationRegion.StartLine, invocationRegion.StartColumn);
                                    editPoint2.MoveToLineAndOffset(invocationRegion.EndLine, invocationRegion.EndColumn);
                                    // The arguments are deleted before the name is replaced. The
                                    // arguments come after the name on the same line, so the
                                    // name's region keeps its position.
                                    ambienceAddInService.DeleteRegionInTextDocument(editPoint1, editPoint2);
                                    // put back the invocation expression, but without the parenthesis, just it's arguments - we should  
                                    // pass them to the property
                                    if (invocationArguments.Trim().Length > 0)
                                    {
                                        ambienceAddInService.InsertTextInTextDocument(editPoint1, " = " + invocationArguments);
                                    }
                                }
                            }

                            // make sure the edit point is still valid ...
                            editPoint1.MoveToLineAndOffset(region.StartLine, region.StartColumn);
                            editPoint2.MoveToLineAndOffset(region.EndLine, region.EndColumn);
                            // replace the method name in the region with the property identifier
                            ambienceAddInService.DeleteRegionInTextDocument(editPoint1, editPoint2);
                            if (!saveSucceded)
                            {
                                // The flag is set before the first real deletion, so rollback
                                // knows the document has changed.
                                saveSucceded = true;
                            }
                            ambienceAddInService.InsertTextInTextDocument(editPoint1, property.Name);
                        }
                    }
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref editPoint1);
                MemoryUtil.ReleaseComObject(ref editPoint2);
                MemoryUtil.ReleaseComObject(ref textPoint);
            }
        }

        private void CreatePropertyInTextDocument(IProjectFile projectFile, EnvDTE.TextDocument textDocument, ref bool saveSucceded)
        {
            EnvDTE.TextPoint textPoint = null;
            EnvDTE.EditPoint editPoint1 = null;
            EnvDTE.EditPoint editPoint2 = null;

            try
            {
                textPoint = textDocument.StartPoint;
                editPoint1 = textPoint.CreateEditPoint();
                editPoint2 = textPoint.CreateEditPoint();

                // These are the method's original end position. They are only valid while nothing
                // above or within the method has been edited yet.
                int LineNumberDelta = method.Region.EndLine;
                int ColumnNumberDelta = method.Region.EndColumn;

                string text1 = string.Format(CultureInfo.CurrentCulture, "  Inserted new property '{0}' ...\n", property.Name);
                string text2 = string.Format(CultureInfo.CurrentCulture, "  Inserted new property '{0}' in file '{1}' at line {2} ...", property.Name,
                        projectFile.FullName, method.Region.StartLine, 1);
                // keep all the replaced lines collection output, so we can be sure they appear at the end
                // of the output window
                fileNamesCollection.Add(OutputViewService.PrepareOutputText(text1, projectFile.FullName, method.Region.StartLine, 1));
                outputViewService.AddRowWithForceTaskList(text2, projectFile.FullName, method.Region.StartLine);

                // go to the method end and insert the new property there
                // make sure the edit point is still valid ...
                editPoint1.MoveToLineAndOffset(LineNumberDelta, ColumnNumberDelta);
                editPoint2.MoveToLineAndOffset(LineNumberDelta, ColumnNumberDelta);
                if (!saveSucceded)
                {
                    saveSucceded = true;
                }
                // Only editPoint2 moves as the text is inserted. editPoint1 stays at the method
                // end, so the two points together bracket the new property for formatting.
                ambienceAddInService.InsertTextInTextDocument(editPoint2, insertedPropertyContents);

                // format the inserted property, starting at the line after the method end
                editPoint1.LineDown(1);
                editPoint1.StartOfLine();
                ambienceAddInService.FormatRegionInTextDocument(editPoint1, editPoint2);
            }
            finally
            {
                // The flag is set even when the insertion throws. This stops the caller from
                // inserting the property a second time on the same run.
                propertyCreated = true;
                MemoryUtil.ReleaseComObject(ref editPoint1);
                MemoryUtil.ReleaseComObject(ref editPoint2);
                MemoryUtil.ReleaseComObject(ref textPoint);
            }
        }

        private void RemoveMethodInTextDocument(IProjectFile projectFile, EnvDTE.TextDocument textDocument, ref bool saveSucceded)
        {
            EnvDTE.TextPoint textPoint = null;
            EnvDTE.EditPoint editPoint1 = null;
            EnvDTE.EditPoint editPoint2 = null;

            try
            {
                textPoint = textDocument.StartPoint;
                editPoint1 = textPoint.CreateEditPoint();
                editPoint2 = textPoint.CreateEditPoint();

                // These positions come from the widened region built in the constructor. They
                // still apply only because the property was inserted below the method, which
                // leaves the method's lines unchanged.
                int methodStartLine = methodDeclarationRegion.StartLine;
                int methodStartColumn = methodDeclarationRegion.StartColumn;
                int methodEndLine = methodDeclarationRegion.EndLine;
                int methodEndColumn = methodDeclarationRegion.EndColumn;

                // make sure the edit points are still valid ...
                editPoint1.MoveToLineAndOffset(methodStartLine, methodStartColumn);
                editPoint2.MoveToLineAndOffset(methodEndLine, methodEndColumn);
                if (!saveSucceded)
                {
                    saveSucceded = true;
                }
                ambienceAddInService.DeleteRegionInTextDocument(editPoint1, editPoint2);
            }
            finally
            {
                // This method also marks the property as created in finally, so a failed removal
                // is not tried again.
                propertyCreated = true;
                MemoryUtil.ReleaseComObject(ref editPoint1);
                MemoryUtil.ReleaseComObject(ref editPoint2);
                MemoryUtil.ReleaseComObject(ref textPoint);
            }
        }

        /// <summary>
        /// The text is trimmed of spaces, CR and LF inside the outer braces. Index 0 and the last
        /// character are always excluded, so for "{ x }" the result is "x". The start scan stops
        /// before Length - 2, so the final character inside the braces is never checked at the
        /// start. Math.Max keeps the length from going below zero on short input.
        /// </summary>
        private string RemoveLastLineBreak(string insertedText)
        {
            StringBuilder buffer = new StringBuilder(insertedText);
            int bufferLength = buffer.Length - 1;
            int i = 1;
            int length = bufferLength - 1;
            for (i = 1; i < length; i++)
            {
                if (buffer[i] != ' ' &&
                    buffer[i] != (char)13 &&
                    buffer[i] != (char)10)
                {
                    break;
                }
            }
            for (; i < length; length--)
            {
                if (buffer[length] != ' ' &&
                    buffer[length] != (char)13 &&
                    buffer[length] != (char)10)
                {
                    length++;
                    break;
                }
            }
            return insertedText.Substring(i, Math.Max(0, length - i));
        }

        /// <summary>
        /// Counts the lines of the inserted property, less the lines
        /// of the removed method declaration.
        /// </summary>
        private void ModifyInsertedPropertyContents()
        {
            // offset the current line number with the number of lines of the selected property
            int tempLineNumber = 0;
            int index = 0;
            // This counts occurrences of Environment.NewLine. For "a\r\nb\r\n" the count is 2.
            // From that count it subtracts the line span of the method region being removed.
            int lineNumber = insertedPropertyContents.IndexOf(Environment.NewLine, index);
            while (lineNumber >= 0)
            {
                lineNumber++;
                lineNumber = insertedPropertyContents.IndexOf(Environment.NewLine, lineNumber);
                tempLineNumber++;
            }
            this.insertedLineNumber = tempLineNumber - (methodDeclarationRegion.EndLine - methodDeclarationRegion.StartLine);
        }

        private void SetInsertedPropertyContents(string indentation)
        {
            AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(method.ProjectFile);
            // The property goes in at the method's end after two line breaks, so it starts below the
            // removal region (the method's lines and the line after them) and takes the method's place.
            string propertyContents = Environment.NewLine + Environment.NewLine + ambience.ConvertMethodToProperty(method, property, indentation);

            string methodBlock = string.Empty;
            // Interface methods have no block, so the generated property text is used as it is,
            // with no body filled in.
            if (!method.InterfaceContent)
            {
                methodBlock = FileUtilityService.GetProjectItemIDERegionContent(method.ProjectFile, method.Block.Region);
                if (methodBlock.StartsWith("{"))
                {
                    if (methodBlock.EndsWith("}"))
                    {
                        methodBlock = RemoveLastLineBreak(methodBlock);
                    }
                }
                // a method that returns a value and takes no parameters becomes the getter
                if (method.ReturnType != null)
                {
                    if (method.ReturnType.FullyQualifiedName != "System.Void")
                    {
                        // copy the method block in the getter
                        if (method.Parameters.Count == 0)
                        {
                            if (property.CanSet)
                            {
                                insertedPropertyContents = string.Format(CultureInfo.CurrentCulture, propertyContents, methodBlock, ambience.ConvertToComment() + " TODO");
                            }
                            else
                            {
                                insertedPropertyContents = string.Format(CultureInfo.CurrentCulture, propertyContents, methodBlock);
                            }
                        }
                    }
                }
                // a method that returns nothing and takes one parameter becomes the setter
                if (method.ReturnType != null)
                {
                    // Only a void method with exactly one parameter becomes a setter. Any other
                    // signature leaves insertedPropertyContents unchanged.
                    if (method.ReturnType.FullyQualifiedName == "System.Void")
                    {
                        if (method.Parameters.Count == 1)
                        {
                            // replace the parameter name with "value" in the method's block
                            methodBlock = ReplaceTextWithParameterText(method.Parameters[0].Name, methodBlock);
                            // copy the method body in the property setter
                            if (property.CanGet)
                            {
                                insertedPropertyContents = string.Format(CultureInfo.CurrentCulture, propertyContents, ambience.ConvertToComment() + " TODO", methodBlock);
                            }
                            else
                            {
                                insertedPropertyContents = string.Format(CultureInfo.CurrentCulture, propertyContents, methodBlock);
                            }
                        }
                    }
                }
            }
            else
            {
                insertedPropertyContents = propertyContents;
            }
        }

        private string ReplaceTextWithParameterText(string parameterName, string text)
        {
            StringBuilder buffer = new StringBuilder(text);
            // The search runs backward from the end, so each replacement leaves the indexes of
            // the earlier matches valid.
            int nextIndexOf = text.Length;
            while (nextIndexOf > 0)
            {
                nextIndexOf = text.LastIndexOf(parameterName, nextIndexOf - 1);
                if (nextIndexOf != -1)
                {
                    if (nextIndexOf > 0)
                    {
                        // A match is only counted as the whole identifier when it has no letter,
                        // digit or underscore on either side and no dot before it. This leaves
                        // "count" inside "account" or "x.count" alone.
                        if (Char.IsLetterOrDigit(text[nextIndexOf - 1]))
                        {
                            continue;
                        }
                        if (text[nextIndexOf - 1] == '.')
                        {
                            continue;
                        }
                        if (text[nextIndexOf - 1] == '_')
                        {
                            continue;
                        }
                    }
                    if ((nextIndexOf + parameterName.Length) < text.Length)
                    {
                        if (Char.IsLetterOrDigit(text[nextIndexOf + parameterName.Length]))
                        {
                            continue;
                        }
                        if (text[nextIndexOf + parameterName.Length] == '_')
                        {
                            continue;
                        }
                    }
                    buffer = buffer.Replace(parameterName, "value", nextIndexOf, parameterName.Length);
                }
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Releases the references held by the command.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The references are dropped only on explicit disposal. This lets the services and
                // the code model be released even if the command object stays alive.
                base.Dispose(disposing);

                method = null;
                property = null;
                projectFileRegionsList = null;
                ambienceAddInService = null;
                outputViewService = null;
                fileNamesCollection = null;
            }
        }

        #endregion Methods
    }
}
