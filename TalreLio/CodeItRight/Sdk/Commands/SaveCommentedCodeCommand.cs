/*
 * Turns a selected code element into commented-out source inside open editor documents. The
 * command is built with the element and its project file. ProcessCommand asks the current ambience
 * for the language's comment prefix. For a type, it prefixes every line of each of the type's
 * declarations, across all files holding them. For any other element, it works out one region for
 * a scope, attribute section or local declaration and prefixes those lines. Local declarations
 * that share a statement with others are moved onto their own commented line and cut from the
 * original statement; other blocks get a marker line holding CommentInformationMessage above them.
 */
using System;
using EnvDTE;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;

namespace TalreLio.CodeItRight.Sdk.Commands
{
    /// <summary>
    /// Derives from SaveSingleFileAbstractCommand, which supplies the _projectFile, output-message
    /// and _outputStrings fields and the ParseFile call used here.
    /// </summary>
    internal class SaveCommentedCodeCommand : SaveSingleFileAbstractCommand
    {
        /// <summary>
        /// The element to comment out. Its runtime type (IType, ILocalVariable, IAttributeSection
        /// or another IScope) picks the path taken in ProcessCommand and CommentSingleRegion. It is
        /// cleared on Dispose.
        /// </summary>
        private object _codeElement;

        /// <summary>
        /// Marker text that follows the comment prefix. It begins with a space and callers add
        /// another, so the marker line reads prefix, two spaces, then the words.
        /// </summary>
        private const string CommentInformationMessage = " COMMENTED BY CODEIT.RIGHT";

        /// <summary>
        /// Only stores its arguments and the start, success and failure texts in inherited fields;
        /// no document is touched until ProcessCommand runs.
        /// </summary>
        public SaveCommentedCodeCommand(object codeElement, IProjectFile projectFile)
        {
            _projectFile = projectFile;
            _codeElement = codeElement;
            _startOutputMessage = "\n  ------ Commenting code operation started: ------\n\n";
            _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n" + "  Commenting code operation was done successfully.\n";
            _failedOutputMessage = "\n  ---------------------- Done ----------------------\n" + "  Commenting code operation failed\n\n";
        }

        protected internal override void ProcessCommand(TextDocument textDocument, ref bool documentWasChanged)
        {
            // The ambience is chosen from the project file, so the comment prefix matches that
            // file's language.
            IAmbience ambience = AmbienceService.CurrentAmbience(_projectFile);
            string commentString = ambience.ConvertToComment();
            // A type can be split over several declarations and files, so it takes the
            // multi-region path, which fetches each file's own open document and does not use
            // textDocument.
            if (_codeElement is IType)
            {
                CommentMultipleRegions(commentString, ref documentWasChanged);
            }
            else
            {
                CommentSingleRegion(commentString, textDocument, ref documentWasChanged);
            }
        }

        /// <summary>
        /// Computes the span to comment for a scope or an attribute section and returns null for
        /// anything else. For method bodies the span depends on language and statement kind. For
        /// every scope, the start is then pulled up to the first XML doc comment so the
        /// documentation is commented along with the code.
        /// </summary>
        internal static IRegion GetCommentRegion(object codeElement, IProjectFile projectFile)
        {
            if (codeElement is IScope)
            {
                IScope scope = (IScope)codeElement;
                IRegion region = null;
                IBlock routine = (scope as IBlock);
                // Only blocks owned by a method in a known project get the language-specific
                // narrowing; every other scope uses its whole region.
                if (routine != null && routine.Member is IMethod && projectFile.Project != null)
                {
                    // A body holding just one empty statement is taken whole.
                    if (routine.Statements != null && routine.Statements.Count == 1 && routine.Statements[0].StatementType == StatementType.Empty)
                    {
                        region = routine.Region;
                    }
                    else if (projectFile.Project.Language == ProjectLanguage.CSharp)
                    {
                        // In C#, a non-empty ordinary block is narrowed to run from its first
                        // statement's start to its last statement's end, which leaves the code
                        // around the statements outside the span. Anonymous methods and lambdas
                        // keep their full region.
                        if (routine.Statements != null && routine.Statements.Count > 0 && routine.StatementType != StatementType.AnonymousMethod && routine.StatementType != StatementType.Lambda)
                        {
                            // Cloned before the end is moved, so the parsed statement's own region
                            // is left unchanged.
                            region = routine.Statements[0].Region.Clone();
                            region.EndLine = routine.Statements[routine.Statements.Count - 1].Region.EndLine;
                            region.EndColumn = routine.Statements[routine.Statements.Count - 1].Region.EndColumn;
                        }
                        else
                        {
                            region = routine.Region;
                        }
                    }
                    else if (projectFile.Project.Language == ProjectLanguage.VisualBasic)
                    {
                        IStatement statement = (routine as IStatement);
                        // In Visual Basic, a statement with expressions that is not one of the
                        // listed Else, loop or anonymous-method kinds is cut down to run from its
                        // own start through the end of its last expression.
                        if (routine.Region != null && statement != null && statement.Expressions != null && statement.Expressions.Count > 0 && statement.StatementType != StatementType.ElseIf && statement.StatementType != StatementType.Else && statement.StatementType != StatementType.For && statement.StatementType != StatementType.Do && statement.StatementType != StatementType.AnonymousMethod && statement.StatementType != StatementType.ForEach && statement.StatementType != StatementType.While)
                        {
                            region = routine.Region.Clone();
                            IExpression lastExpression = statement.Expressions[statement.Expressions.Count - 1];
                            if (lastExpression != null && lastExpression.Region != null)
                            {
                                region.EndColumn = lastExpression.Region.EndColumn;
                                region.EndLine = lastExpression.Region.EndLine;
                                region.EndOffset = lastExpression.Region.EndOffset;
                            }
                        }
                        else if (routine.StatementType == StatementType.Else && routine.Region != null && statement != null && statement.Expressions != null && statement.Expressions.Count == 0)
                        {
                            region = routine.Region;
                            region.EndColumn = region.StartColumn + 4;
                            region.EndLine = region.StartLine;
                            region.EndOffset = region.StartOffset + 4;
                        }
                        else
                        {
                            region = routine.Region;
                        }
                    }
                }
                else
                {
                    region = scope.Region;
                }
                // When the element has XML doc comments, the start moves up to the first one. The
                // region is cloned first so the element's parsed region is not moved.
                if (region != null)
                {
                    CommentCollection comments = GetXmlComments(codeElement, projectFile);
                    if (comments != null && comments.Count > 0 && comments[0].Region != null)
                    {
                        region = region.Clone();
                        region.StartLine = comments[0].Region.StartLine;
                        region.StartColumn = comments[0].Region.StartColumn;
                        region.StartOffset = comments[0].Region.StartOffset;
                    }
                }
                return region;
            }
            // Attribute sections use their own region, without the XML comment extension.
            if (codeElement is IAttributeSection)
            {
                return ((IAttributeSection)codeElement).Region;
            }
            return null;
        }

        /// <summary>
        /// Comments out one local variable or constant. If its statement declares several, a
        /// commented copy of just this declarator is written on a new line after the statement,
        /// formatted, and the declarator is then cut from the statement. Otherwise the marker text
        /// is appended after the declaration and each of its lines gets the comment prefix.
        /// </summary>
        private static void CommentVariableDeclaration(ILocalVariable localVariable, IProjectFile projectFile, TextDocument textDocument, string commentMessage, ref bool documentWasChanged)
        {
            bool isOneMoreDeclarationsOnLine;
            IRegion variableRegion = GetLocalVariableRegion(localVariable, out isOneMoreDeclarationsOnLine);

            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            try
            {
                // Both edit points start at the document start and are moved to absolute positions
                // below. They are COM objects and are released in finally even if an edit throws.
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();

                AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);
                string commentString = ambience.ConvertToComment();

                if (isOneMoreDeclarationsOnLine)
                {
                    string variableString = string.Empty;
                    if (localVariable is IVariable)
                    {
                        // The declarator is rendered as standalone declaration text. endPoint goes
                        // to the end of the statement's last declarator so the copy lands after
                        // the whole statement.
                        variableString = ambience.Convert((IVariable)localVariable);
                        endPoint.MoveToLineAndOffset(localVariable.Statement.Variables[localVariable.Statement.Variables.Count - 1].Region.EndLine, localVariable.Statement.Variables[localVariable.Statement.Variables.Count - 1].Region.EndColumn);
                    }
                    else
                    {
                        variableString = ambience.Convert((ILocalConstant)localVariable);
                        endPoint.MoveToLineAndOffset(localVariable.Statement.Constants[localVariable.Statement.Constants.Count - 1].Region.EndLine, localVariable.Statement.Constants[localVariable.Statement.Constants.Count - 1].Region.EndColumn);
                    }
                    // Adding a newline at the end of that line gives the copy a fresh line below
                    // the statement.
                    endPoint.EndOfLine();
                    SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endPoint, Environment.NewLine);
                    if (!documentWasChanged)
                    {
                        documentWasChanged = true;
                    }
                    // startPoint is set to where the copy begins, and the span from it to endPoint
                    // is what gets passed to the formatter.
                    startPoint.MoveToPoint(endPoint);
                    // The copy line is the prefix, the declaration text, a space, a second prefix
                    // and the marker text.
                    SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, endPoint, commentString + variableString + " " + commentString + commentMessage);

                    IAmbienceAddInService ambienceAddinSrv = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                    ambienceAddinSrv.FormatRegionInTextDocument(startPoint, endPoint);
                    // The copy sits after the statement, so inserting it does not shift the
                    // declarator's columns on the earlier lines that are deleted next.
                    RemoveVariableDeclaration(localVariable, textDocument, ref documentWasChanged);
                }
                else
                {
                    // The marker text goes at the declaration's end before any prefixes are added,
                    // because a prefix would push that column to the right on its line.
                    startPoint.MoveToLineAndOffset(localVariable.Region.EndLine, localVariable.Region.EndColumn);
                    SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, startPoint, " " + commentString + commentMessage);

                    if (!documentWasChanged)
                    {
                        documentWasChanged = true;
                    }
                    // Each line from the last up to the first gets the prefix at column 1.
                    // Inserting at line starts doesn't change line numbers, so the saved region
                    // stays valid throughout.
                    for (int i = variableRegion.EndLine; i >= variableRegion.StartLine; i--)
                    {
                        startPoint.MoveToLineAndOffset(i, 1);
                        SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, startPoint, commentString);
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
        /// Deletes the span GetLocalVariableRegion gives for the declarator, which includes a
        /// neighbouring comma when other declarators exist, and returns a copy of that span.
        /// </summary>
        private static IRegion RemoveVariableDeclaration(ILocalVariable localVariable, TextDocument textDocument, ref bool documentWasChanged)
        {
            bool isOneMoreDeclarationsOnLine;
            IRegion variableRegion = GetLocalVariableRegion(localVariable, out isOneMoreDeclarationsOnLine);
            
            TextPoint textPoint = null;
            EditPoint startPoint = null;
            EditPoint endPoint = null;
            try
            {
                textPoint = textDocument.StartPoint;
                startPoint = textPoint.CreateEditPoint();
                endPoint = textPoint.CreateEditPoint();

                startPoint.MoveToLineAndOffset(variableRegion.StartLine, variableRegion.StartColumn);
                endPoint.MoveToLineAndOffset(variableRegion.EndLine, variableRegion.EndColumn);

                SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, startPoint, endPoint);

                if (!documentWasChanged)
                {
                    documentWasChanged = true;
                }
            }
            finally
            {
                MemoryUtil.ReleaseComObject(ref startPoint);
                MemoryUtil.ReleaseComObject(ref endPoint);
                MemoryUtil.ReleaseComObject(ref textPoint);
            }
            return variableRegion?.Clone();
        }

        /// <summary>
        /// Finds the declarator's index among its statement's variables or constants and returns
        /// the text span whose deletion leaves the rest of the statement valid.
        /// isOneMoreDeclarationsOnLine is true when the statement has more than one declarator,
        /// whether or not they share a line.
        /// </summary>
        private static IRegion GetLocalVariableRegion(ILocalVariable localVariable, out bool isOneMoreDeclarationsOnLine)
        {
            IRegion localVariableRegion = localVariable.Region;
            int count = 1;
            int index = -1;
            isOneMoreDeclarationsOnLine = false;
            IRegion previousLocalVariable = null;
            IRegion nextLocalVariable = null;
            IStatement statement = localVariable.Statement;
            if (localVariable is IVariable)
            {
                VariableCollection variables = statement.Variables;
                count = variables.Count;
                index = variables.IndexOf((IVariable)localVariable);
                if (count > 0)
                {
                    isOneMoreDeclarationsOnLine = count > 1;
                    if (index > 0)
                    {
                        previousLocalVariable = statement.Variables[index - 1].Region;
                    }
                    if (index < count - 1)
                    {
                        nextLocalVariable = statement.Variables[index + 1].Region;
                    }
                }
            }
            else if (localVariable is ILocalConstant)
            {
                LocalConstantCollection constants = statement.Constants;
                count = constants.Count;
                index = constants.IndexOf((ILocalConstant)localVariable);
                if (count > 0)
                {
                    isOneMoreDeclarationsOnLine = count > 1;
                    if (index > 0)
                    {
                        previousLocalVariable = statement.Constants[index - 1].Region;
                    }
                    if (index < count - 1)
                    {
                        nextLocalVariable = statement.Constants[index + 1].Region;
                    }
                }
            }
            // The result starts as a copy of the whole statement's region, which is kept if no
            // case below matches, for instance when the declarator is not found in a non-empty
            // list.
            IRegion itemRegion = localVariable.Statement.Region;
            IRegion region = itemRegion.Clone();
            // Sole declarator: the whole statement, e.g. all of 'int a = 1;'.
            if (index == 0 && count == 1)
            {
                region.StartLine = itemRegion.StartLine;
                region.StartColumn = itemRegion.StartColumn;
                region.StartOffset = itemRegion.StartOffset;
                region.EndLine = itemRegion.EndLine;
                region.EndColumn = itemRegion.EndColumn;
                region.EndOffset = itemRegion.EndOffset;
            }
            else if (index == 0 && count > 1)
            {
                region.StartLine = localVariableRegion.StartLine;
                region.StartColumn = localVariableRegion.StartColumn;
                region.StartOffset = localVariableRegion.StartOffset;
                region.EndLine = nextLocalVariable.StartLine;
                region.EndColumn = nextLocalVariable.StartColumn;
                region.EndOffset = nextLocalVariable.StartOffset;
            }
            else if (index > 0 && index < count - 1)
            {
                region.StartLine = previousLocalVariable.EndLine;
                region.StartColumn = previousLocalVariable.EndColumn;
                region.StartOffset = previousLocalVariable.StartOffset;
                region.EndLine = localVariableRegion.EndLine;
                region.EndColumn = localVariableRegion.EndColumn;
                region.EndOffset = localVariableRegion.EndOffset;
            }
            else if (index == count - 1)
            {
                region.StartLine = previousLocalVariable.EndLine;
                region.StartColumn = previousLocalVariable.EndColumn;
                region.StartOffset = previousLocalVariable.EndOffset;
                region.EndLine = localVariableRegion.EndLine;
                region.EndColumn = localVariableRegion.EndColumn;
                region.EndOffset = localVariableRegion.EndOffset;
            }
            return region;
        }

        /// <summary>
        /// Comments out every declaration of the type in whichever open document holds it, then
        /// passes the files involved to ParseFile. A declaration whose file has no open document is
        /// not edited, but its file is still listed for ParseFile.
        /// </summary>
        private void CommentMultipleRegions(string commentString, ref bool documentWasChanged)
        {
            IType type = _codeElement as IType;
            if (type != null)
            {
                TypeDeclarationListDictionary declarations = type.TypeDeclarations;
                if (declarations != null)
                {
                    ProjectFileCollection projectFiles = new ProjectFileCollection();
                    for (int i = declarations.Count, j = 0; j < i; j++)
                    {
                        ITypeDeclaration declaration = declarations[j];
                        IRegion region = declaration.Region;
                        if (region != null)
                        {
                            IProjectFile projectFile = declaration.ProjectFile;
                            projectFiles.Add(projectFile);
                            TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(projectFile);
                            if (textDocument != null)
                            {
                                // The span runs up from the declaration's end to its start, or to
                                // its first XML doc comment when it has one.
                                int end = region.EndLine;
                                int start = region.StartLine;
                                if (declaration != null && declaration.Unit != null)
                                {
                                    CommentCollection comments = declaration.Unit.GetXmlComment(declaration);
                                    if (comments != null && comments.Count > 0 && comments[0].Region != null)
                                    {
                                        start = comments[0].Region.StartLine;
                                    }
                                }
                                // Prefixes go in from the bottom line up, and the marker line goes
                                // in last at the start line. Inserting that new line earlier would
                                // push every later line number down by one and misplace the
                                // prefixes.
                                while (end >= start)
                                {
                                    SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, commentString, end, 1, ref documentWasChanged);
                                    end--;
                                }
                                SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, commentString + " " + CommentInformationMessage + Environment.NewLine, start, 1, ref documentWasChanged);
                            }
                        }
                    }
                    // ParseFile is called for each collected file only after all edits in every
                    // document are done.
                    if (projectFiles != null)
                    {
                        for (int i = projectFiles.Count, j = 0; j < i; j++)
                        {
                            IProjectFile projectFile = projectFiles[j];
                            ParseFile(projectFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles non-type elements in the document passed in. Local declarations go through
        /// CommentVariableDeclaration and log an output line pointing at the region. Every other
        /// element has its lines prefixed, with a marker line added above.
        /// </summary>
        private void CommentSingleRegion(string commentString, TextDocument textDocument, ref bool documentWasChanged)
        {
            IRegion regionToComment = GetCommentRegion(_codeElement, _projectFile);
            if (regionToComment != null)
            {
                ILocalVariable localVariable = _codeElement as ILocalVariable;
                if (localVariable != null)
                {
                    CommentVariableDeclaration(localVariable, _projectFile, textDocument, CommentInformationMessage, ref documentWasChanged);
                    _outputStrings.Add(OutputViewService.PrepareOutputText("  Commenting code ...\n", _projectFile.FullName, regionToComment.StartLine, regionToComment.StartColumn));
                }
                else
                {
                    if (_codeElement is IAttributeSection)
                    {
                        // For an attribute section, a newline is first inserted at its end so any
                        // code after it on the same line moves down and stays uncommented. This
                        // comes before prefixing and only shifts lines below the region.
                        SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, Environment.NewLine, regionToComment.EndLine, regionToComment.EndColumn, ref documentWasChanged);
                    }
                    int end = regionToComment.EndLine;
                    int start = regionToComment.StartLine;
                    while (end >= start)
                    {
                        SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, commentString, end, 1, ref documentWasChanged);
                        end--;
                    }
                    SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, commentString + " " + CommentInformationMessage + Environment.NewLine, start, 1, ref documentWasChanged);
                }
            }
        }

        /// <summary>
        /// Collects the region of each declaration of a type, null regions included. Any other
        /// element gives an empty collection.
        /// </summary>
        private RegionCollection GetCommentRegions(object codeElement)
        {
            RegionCollection regions = new RegionCollection();
            IType classType = codeElement as IType;
            if (classType != null)
            {
                TypeDeclarationListDictionary declarations = classType.TypeDeclarations;
                if (declarations != null)
                {
                    for (int i = declarations.Count, j = 0; j < i; j++)
                    {
                        ITypeDeclaration declaration = declarations[j];
                        regions.Add(declaration.Region);
                    }
                }
            }
            return regions;
        }

        /// <summary>
        /// For a type, looks up its declaration keyed by this project file's full path and asks
        /// that declaration's unit for its XML comments. If the element is not a type, or no
        /// declaration with a unit is found, it is tried as a member. Returns null when neither
        /// lookup applies.
        /// </summary>
        private static CommentCollection GetXmlComments(object codeElement, IProjectFile projectFile)
        {
            if (projectFile != null && codeElement != null)
            {
                IType type = codeElement as IType;
                if (type != null && type.TypeDeclarations != null)
                {
                    ITypeDeclaration declaration = type.TypeDeclarations[projectFile.FullName];
                    if (declaration != null && declaration.Unit != null)
                    {
                        return declaration.Unit.GetXmlComment(declaration);
                    }
                }
                IMember member = codeElement as IMember;
                if (member != null && member.Unit != null)
                {
                    return member.Unit.GetXmlComment(member);
                }
            }
            return null;
        }

        /// <summary>
        /// Base disposal and clearing the element happen only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                _codeElement = null;
            }
        }
    }
}
