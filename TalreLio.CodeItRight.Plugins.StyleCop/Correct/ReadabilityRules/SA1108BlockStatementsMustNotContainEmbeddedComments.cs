/*
 * Moves a line comment that sits inside a block statement onto its own line above the statement
 * that encloses it. Correct finds the "//" on the violation line and asks the parser for the
 * comment object at that position. It then computes the text region to delete: the whole line for
 * a standalone comment, otherwise the comment's span. GetCompilationUnitRegionInfo finds the
 * member at the cursor, and SearchStatement locates the innermost statement there, after which
 * Correct climbs out of call and initializer chains. The enclosing statement is found before
 * anything is deleted, so positions still match the unedited file. After the comment is removed,
 * it is inserted at the start of the statement's first line with that line's indentation. With a
 * parent rule set, every path either makes both edits and returns true or throws
 * CirCorrectException.
 */
using System;
using App.Support;
using System.Linq;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    [Serializable]
    public sealed class SA1108BlockStatementsMustNotContainEmbeddedComments
        : ReadabilityRulesCorrectBase
    {
        #region Options
        private const string option_MoveCommentAboveStatement = "Move the comment above the statement or within the body of the statement";
        private const string desc_MoveCommentAboveStatement = "Move the comment above the statement or within the body of the statement.";
        #endregion

        #region Correct - Constructors

        public SA1108BlockStatementsMustNotContainEmbeddedComments(ViolationRule parentRule)
            : base(parentRule) { }

        #endregion

        #region Correct - Property

        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { option_MoveCommentAboveStatement }; }
        }

        public override string CorrectDescription
        {
            get { return desc_MoveCommentAboveStatement; }
        }

        #endregion

        #region Correct - Method

        public override bool Correct(int correctionOptionIndex)
        {
            IProjectFileInfo projectFileInfo;
            IRegionInfo errorRegionInfo;

            if (ParentRule != null)
            {
                MapperHelper.ExtractFileAndRegion(ParentRule, out projectFileInfo
                    , out errorRegionInfo);

                if (projectFileInfo != null)
                {
                    // get the real region info
                    IRegionInfo changedRegionInfo = (IRegionInfo)errorRegionInfo.Clone();
                    changedRegionInfo.EndColumn++;
                    changedRegionInfo.EndOffset++;
                    string codeLine = projectFileInfo.GetLineText(changedRegionInfo);

                    if (codeLine != null)
                    {
                        if (codeLine.Length > 0)
                        {
                            // Zero-based index of the first "//" on the line; a "//" inside a
                            // string literal earlier on the line would also be found.
                            int isLineCommentIndex = codeLine.IndexOf(@"//");

                            if (isLineCommentIndex >= 0)
                            {
                                // Aims the parser lookup inside the comment token: for "if (x) //
                                // c" the slashes are at index 7, giving column 9, the second slash
                                // when columns count from 1.
                                changedRegionInfo.StartColumn = isLineCommentIndex + 2;

                                // Null when the parser finds no comment at that position, which
                                // leads to the throw after the outer block.
                                IComment parentComment = GetComment(projectFileInfo, changedRegionInfo);

                                if (parentComment != null)
                                {
                                    string comment = parentComment.Text;

                                    // For a line holding only the comment, the region runs from
                                    // column 1 of this line to column 1 of the next, so the
                                    // deletion removes the whole line with its line break.
                                    if (codeLine.Trim().StartsWith(@"//"))
                                    {
                                        changedRegionInfo.StartColumn = 1;
                                        changedRegionInfo.EndColumn = 1;
                                        changedRegionInfo.EndLine = changedRegionInfo.StartLine + 1;
                                    }
                                    else
                                    {
                                        // For a trailing comment, the region starts at the first
                                        // slash (zero-based index plus one) and covers the comment
                                        // text with trailing whitespace trimmed; for "//" at index
                                        // 7 and a trimmed Text of length 5, the columns are 8 to
                                        // 13.
                                        changedRegionInfo.StartColumn = (isLineCommentIndex + 1);
                                        changedRegionInfo.EndColumn = changedRegionInfo.StartColumn
                                            + comment.TrimEnd().Length;
                                    }

                                    // Insert the "//" comment to above
                                    IRegionInfo compilationUnitRegionInfo = GetCompilationUnitRegionInfo(projectFileInfo, changedRegionInfo);

                                    // The statement is looked up before the comment is removed, so
                                    // a comment whose statement is not found stays in the file.
                                    if (compilationUnitRegionInfo != null)
                                    {
                                        // Remove the "//" comment
                                        projectFileInfo.ReplaceCodeBlock(changedRegionInfo, String.Empty);

                                        // Get correct and real line
                                        codeLine = projectFileInfo.GetLineText(compilationUnitRegionInfo);

                                        // Indent the comment like the statement line
                                        comment = ElementDeclarationHelper.BeforeLineText(codeLine) + comment.Trim() + System.Environment.NewLine;

                                        // Set the region from start of line
                                        compilationUnitRegionInfo.StartColumn = 1;
                                        // Start and end are collapsed to column 1 of the
                                        // statement's first line, so the following replace inserts
                                        // the comment line instead of overwriting statement text.
                                        compilationUnitRegionInfo.EndLine = compilationUnitRegionInfo.StartLine;
                                        compilationUnitRegionInfo.EndColumn = compilationUnitRegionInfo.StartColumn;

                                        // Replace it.
                                        projectFileInfo.ReplaceCodeBlock(compilationUnitRegionInfo, comment);

                                        // The only successful exit; both edits have been applied.
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // Thrown when the violation line contains no "//".
                                throw new CirCorrectException("Internal error - The comment symbols not found.");
                            }
                        }
                    }
                }
                // Reached whenever no edit was made with a parent rule present: missing file info,
                // empty or null line text, no comment found by the parser, or no enclosing
                // statement. Correct therefore never returns false once ParentRule is set.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        #endregion

        #region Private Services

        /// <summary>
        /// Parses the file into a compilation unit through IParserService and returns the first of
        /// its miscellaneous comments that the parser reports at the given line and column, or null
        /// when there is no compilation unit or no result collection.
        /// </summary>
        private IComment GetComment(IProjectFileInfo projectFileInfo, IRegionInfo changedRegionInfo)
        {
            IProjectFile projectFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(projectFileInfo);
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            ICompilationUnit compilationUnit = parserService.GetCompilationUnitFromProjectFile(projectFile);

            if (compilationUnit != null)
            {
                CommentCollection commentCol = compilationUnit.MiscComments.SearchByLineColumn(
                    changedRegionInfo.StartLine, changedRegionInfo.StartColumn);

                if (commentCol != null)
                {
                    return commentCol[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the member under the cursor and searches a single body of it for the statement
        /// at the position. It tries a method body, then a property's get block or, if there is
        /// none, its set block, then an event's add block or else its remove block, so only one
        /// accessor is ever searched. The statement found is climbed out of call and initializer
        /// wrappers. Returns that statement's region, or null when nothing is found.
        /// </summary>
        private IRegionInfo GetCompilationUnitRegionInfo(IProjectFileInfo projectFileInfo, IRegionInfo changedRegionInfo)
        {
            IProjectFile projectFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(projectFileInfo);
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            // The area statement
            StatementCollection areaStatement = null;

            object obj = parserService.GetObjectFromCursorPosition(projectFile
                , changedRegionInfo.StartLine, changedRegionInfo.StartColumn);

            if (obj != null)
            {
                // Resolve as Method
                IMethod method = obj as IMethod;

                if (method != null)
                {
                    if (method.Block != null)
                    {
                        areaStatement = method.Block.Statements;
                    }
                }

                // Resolve as Property or Indexer
                if (areaStatement == null)
                {
                    IProperty property = obj as IProperty;

                    if (property != null)
                    {
                        if (property.GetBlock != null)
                        {
                            areaStatement = property.GetBlock.Statements;
                        }
                        else if (property.SetBlock != null)
                        {
                            areaStatement = property.SetBlock.Statements;
                        }
                    }
                }

                // Resolve as Event
                if (areaStatement == null)
                {
                    IEvent _event = obj as IEvent;

                    if (_event != null)
                    {
                        if (_event.AddBlock != null)
                        {
                            areaStatement = _event.AddBlock.Statements;
                        }
                        else if (_event.RemoveBlock != null)
                        {
                            areaStatement = _event.RemoveBlock.Statements;
                        }
                    }
                }
            }

            // Statement region
            if (areaStatement != null)
            {
                IStatement tempStatement = SearchStatement(areaStatement
                    , changedRegionInfo.StartLine, changedRegionInfo.StartColumn);

                if (tempStatement != null)
                {
                    // Walks upward while the node is an expression directly under a method invoke,
                    // an object-initializer variable under its initializer, or a method invoke
                    // itself. A comment inside call arguments or an initializer therefore resolves
                    // to the statement holding the whole call or initializer.
                    while (true)
                    {
                        if (tempStatement.StatementType == StatementType.Expression
                            && tempStatement.Parent != null
                            && tempStatement.Parent.StatementType == StatementType.MethodInvoke)
                        {
                            tempStatement = tempStatement.Parent;
                        }
                        else if (tempStatement.StatementType == StatementType.ObjectInitializerVariable
                            && tempStatement.Parent != null
                            && tempStatement.Parent.StatementType == StatementType.ObjectInitializer)
                        {
                            tempStatement = tempStatement.Parent;
                        }
                        else if (tempStatement.StatementType == StatementType.MethodInvoke)
                        {
                            tempStatement = tempStatement.Parent;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // A statement without a region yields null, which makes Correct throw.
                    if (tempStatement.Region != null)
                    {
                        return tempStatement.Region.ToRegionInfo();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search over the statement tree in which children are checked before their
        /// parent, so the innermost statement containing the position wins. IsInsideRegion takes
        /// column before line, and a result of 0 counts as inside. Returns null when no statement
        /// matches.
        /// </summary>
        private IStatement SearchStatement(StatementCollection stmtCol
            , int startLine, int startColumn)
        {
            int countStatement = stmtCol.Count;

            for (int i = 0; i < countStatement; i++)
            {
                IStatement parentStatement = stmtCol[i];

                if (parentStatement.Statements.Count > 0)
                {
                    IStatement tempStatement = SearchStatement(parentStatement.Statements
                        , startLine, startColumn);

                    if (tempStatement != null)
                    {
                        return tempStatement;
                    }
                }

                if (parentStatement.Region != null)
                {
                    if (parentStatement.Region.IsInsideRegion(startColumn, startLine) == 0)
                    {
                        return parentStatement;
                    }
                }
            }

            return null;
        }

        #endregion
    }
}
