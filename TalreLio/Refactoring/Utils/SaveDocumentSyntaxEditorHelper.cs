/*
 * Applies refactoring edits to a SyntaxEditor document and keeps a list of code regions in step
 * with those edits. Callers pass 1-based lines and columns, which each method turns into a 0-based
 * Position and then a document offset before calling ApplyModification. The region methods shift
 * columns on the edited line and shift lines after inserted line breaks. The local-variable and
 * parameter methods build text with the project file's current ambience and insert it; the
 * parameter methods pass back the inserted length through diff so callers can shift regions. Some
 * methods move the view's selection with edit actions and read back its start offset, so they
 * leave the caret moved.
 */
using System;
using System.Text;
using TalreLio.Core.Services;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;
using ExpressionEvaluation;

namespace TalreLio.Refactoring.Utils
{
	public sealed class SaveDocumentSyntaxEditorHelper 
	{
        public SaveDocumentSyntaxEditorHelper()
		{
		}

        /// <summary>
        /// Removes the text between the two 1-based positions, then inserts newText at the start
        /// offset with a zero-length replace. The end position must not come before the begin
        /// position, because the removed length is endOffset minus startOffset.
        /// </summary>
        public static void ReplaceTextInRegion(
            Document document, string newText,
            int beginLine, int beginColumn, int endLine, int endColumn)
        {
            int startOffset = document.ConvertPositionToOffset(
                new Position(beginLine - 1, beginColumn - 1));
            int endOffset = document.ConvertPositionToOffset(new Position(
                endLine - 1, endColumn - 1));

            document.ApplyModification(
                DocumentModificationType.TextRemove, startOffset,
                endOffset - startOffset);
            document.ApplyModification(DocumentModificationType.TextReplace,
                startOffset, 0, newText);
        }

        internal static void DeleteTextInRegion(Document document,
            int beginLine, int beginColumn, int endLine, int endColumn)
        {
            int startOffset = document.ConvertPositionToOffset(
                new Position(beginLine - 1, beginColumn - 1));
            int endOffset = document.ConvertPositionToOffset(new Position(
                endLine - 1, endColumn - 1));

            document.ApplyModification(DocumentModificationType.TextRemove,
                startOffset, endOffset - startOffset);
        }

        /// <summary>
        /// Counts only '\n' characters, so "a\r\nb" gives 1 and a lone '\r' is not counted.
        /// </summary>
        internal static int CountLineBreaks(string text)
        {
            int lines = 0;
            StringBuilder str = new StringBuilder(text);
            int count = str.Length;
            for (int i = 0; i < count; i++)
            {
                if (str[i] == '\n')
                {
                    lines++;
                }
            }

            return lines;
        }

        /// <summary>
        /// Called after the region at index has had its text replaced by memberParameterName. It
        /// sets that entry's end column to match the new text and moves the regions after it by the
        /// change in width. If the new text holds line breaks, it also moves them down by that many
        /// lines.
        /// </summary>
        internal static void ShiftRegionsAfterInsert(string memberParameterName,
            IRegion region, int index, RegionListDictionary regionList)
        {
            // The first pass only runs when a region follows index and that region starts on the
            // same line as region.
            if (regionList.Count - 1 > index)
            {
                if (regionList[index + 1].StartLine == region.StartLine)
                {
                    int i = index + 1;
                    IRegion r2 = regionList[i];
                    // The shift is the new length minus the old width. For example, old columns 10
                    // to 13 (width 3) and a 7-character name give an offset of 4. The loop stops
                    // at the first following region on another line or not to the right, so only a
                    // contiguous run after index moves, and it relies on the list being in
                    // position order.
                    while (region.StartLine == r2.StartLine &&
                        r2.StartColumn > region.StartColumn)
                    {
                        int offset =
                            memberParameterName.Length -
                            (region.EndColumn - region.StartColumn);
                        r2.StartColumn += offset;
                        r2.EndColumn += offset;

                        if (regionList.Count - 1 <= i)
                        {
                            break;
                        }

                        r2 = regionList[++i];
                    }
                }
            }

            // This runs after the first pass, which has already taken the offset from region's
            // width.
            regionList[index].EndColumn =
                regionList[index].StartColumn + memberParameterName.Length;
            int newlines = CountLineBreaks(memberParameterName);
            if (newlines > 0)
            {
                // Each region after index moves down by the number of line breaks. The line check
                // is made after the move, so only regions that now sit on region's start line and
                // to its right also get their columns shifted.
                for (int i = regionList.Count, j = index + 1; j < i; j++)
                {
                    IRegion r2 = regionList[j];
                    r2.StartLine += newlines;
                    r2.EndLine += newlines;
                    if (region.StartLine == r2.StartLine)
                    {
                        if (r2.StartColumn > region.StartColumn)
                        {
                            int offset = memberParameterName.Length -
                                (region.EndColumn - region.StartColumn);
                            r2.StartColumn += offset;
                            r2.EndColumn += offset;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds offset to the start and end columns of the regions right after index that start on
        /// line and to the right of region. It stops at the first one that fails either test or at
        /// the end of the list.
        /// </summary>
        public static void UpdateIdentifierColumn(int line, int offset,
            IRegion region, int index,
            RegionListDictionary regionList)
        {
            if (regionList.Count - 1 > index)
            {
                if (regionList[index + 1].StartLine == line)
                {
                    int i = index + 1;
                    IRegion r2 = regionList[i];
                    while (line == r2.StartLine &&
                        r2.StartColumn > region.StartColumn)
                    {
                        r2.StartColumn += offset;
                        r2.EndColumn += offset;

                        if (regionList.Count - 1 <= i)
                        {
                            break;
                        }

                        r2 = regionList[++i];
                    }
                }
            }
        }

        /// <summary>
        /// Unlike UpdateIdentifierColumn, it applies no column test and only moves EndColumn. Every
        /// consecutive region after index that starts on line is widened or narrowed by offset.
        /// Count and indexes come from regionCollection.
        /// </summary>
        internal static void AdjustRegionEndColumns(int line, int offset,
            int index, RegionCollection regionCollection,
            RegionListDictionary regionList)
        {
            if (regionCollection.Count - 1 > index)
            {
                if (regionCollection[index + 1].StartLine == line)
                {
                    int i = index + 1;
                    // r2 starts from the region after index; later steps read the collection from
                    // there onward.
                    IRegion r2 = regionList[regionCollection[i]];
                    while (line == r2.StartLine)
                    {
                        r2.EndColumn += offset;
                        if (regionCollection.Count - 1 <= i)
                        {
                            break;
                        }

                        r2 = regionCollection[++i];
                    }
                }
            }
        }

        /// <summary>
        /// Moves every region after index by newLines lines; a negative value moves them up.
        /// </summary>
        internal static void ShiftRegionLines(int newLines,
            int index, RegionListDictionary regionList)
        {
            for (int i = regionList.Count, j = index + 1; j < i; j++)
            {
                IRegion r2 = regionList[j];
                r2.StartLine += newLines;
                r2.EndLine += newLines;
            }
        }

        /// <summary>
        /// Deletes the text of the region LocalScopeHelper reports for the local variable; the
        /// isDelegate result is not used here.
        /// </summary>
        internal static void RemoveLocalVariableText(ILocalVariable localVariable,
            Document document)
        {
            bool isDelegate;
            IRegion commentRegion = LocalScopeHelper.GetLocalVariableRegion(localVariable, out isDelegate);
            Position position = new Position();
            position.Set(commentRegion.StartLine - 1, commentRegion.StartColumn - 1);
            Position position2 = new Position();
            position2.Set(commentRegion.EndLine - 1, commentRegion.EndColumn - 1);
            int offset = document.ConvertPositionToOffset(position);
            int offset2 = document.ConvertPositionToOffset(position2);

            document.ApplyModification(DocumentModificationType.TextRemove,
                offset, offset2 - offset);
        }

        /// <summary>
        /// Inserts newText next to a local variable's declaration. The ambience's comment string is
        /// placed around the text. When isDelegate is set, the declaration is also rewritten on a
        /// new line and the original text is removed.
        /// </summary>
        internal static void InsertLocalVariableDeclaration(ILocalVariable localVariable,
            IProjectFile projectFile,
            SyntaxEditor syntaxEditor, string newText, ref bool methodCommentHasBeenGenerated)
        {
            bool isDelegate;
            IRegion region = LocalScopeHelper.GetLocalVariableRegion(localVariable, out isDelegate);
            Position position = new Position();
            AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);
            string comment = ambience.ConvertToComment();
            Document document = syntaxEditor.Document;
            if (isDelegate)
            {
                string method;
                // Reads the text from the start of the statement's line up to its start column.
                // That leading text is reused so the new line lines up with the statement.
                position.Set(localVariable.Statement.Region.StartLine - 1, 0);
                int methodLineStart = document.ConvertPositionToOffset(position);
                string methodname = document.GetText(methodLineStart,
                    localVariable.Statement.Region.StartColumn - 1);

                // Anything that is not an IVariable is cast to ILocalConstant; in both cases the
                // position is the end of the statement's last declarator.
                if (localVariable is IVariable)
                {
                    method = ambience.Convert((IVariable)localVariable);
                    position.Set(localVariable.Statement.Variables[
                        localVariable.Statement.Variables.Count - 1].Region.EndLine - 1,
                        localVariable.Statement.Variables[
                        localVariable.Statement.Variables.Count - 1].Region.EndColumn - 1);
                }
                else
                {
                    method = ambience.Convert((ILocalConstant)localVariable);
                    position.Set(localVariable.Statement.Constants[
                        localVariable.Statement.Constants.Count - 1].Region.EndLine - 1,
                        localVariable.Statement.Constants[
                        localVariable.Statement.Constants.Count - 1].Region.EndColumn - 1);
                }

                // The caret is placed at the end of the last declarator and moved to the line end,
                // so the new line goes after anything else on that line.
                syntaxEditor.SelectedView.Selection.StartOffset =
                    document.ConvertPositionToOffset(position);
                syntaxEditor.SelectedView.RaiseEditAction(new MoveToLineEndAction());

                int offset = syntaxEditor.SelectedView.Selection.StartOffset;

                string textToInsert =
                    Environment.NewLine + methodname + comment + method + " " + comment + newText;

                document.ApplyModification(DocumentModificationType.TextReplace, offset, 0,
                    textToInsert);
                // Only this path sets the flag; the non-delegate path leaves it as passed in.
                methodCommentHasBeenGenerated = true;

                // The removal runs after the insertion. The insertion lies past the variable's
                // region, so that region's lines and columns still point at the original text.
                RemoveLocalVariableText(localVariable, document);
                return;
            }


            // The end of the variable gets its text first. Inserting the comment at the statement
            // start first would push the variable's end column on a shared line out of place.
            position.Set(localVariable.Region.EndLine - 1, localVariable.Region.EndColumn - 1);
            int offset2 = document.ConvertPositionToOffset(position);
            document.ApplyModification(DocumentModificationType.TextReplace, offset2, 0,
                " " + comment + newText);
            position.Set(localVariable.Statement.Region.StartLine - 1,
                localVariable.Statement.Region.StartColumn - 1);
            offset2 = document.ConvertPositionToOffset(position);
            document.ApplyModification(DocumentModificationType.TextReplace, offset2, 0,
                comment);
        }

        /// <summary>
        /// Converts the 1-based line and column to an offset and inserts arg there without removing
        /// anything.
        /// </summary>
        internal static void InsertTextAtLineColumn(Document document, string arg, int line, int col)
        {
            int offset = document.ConvertPositionToOffset(new Position(line - 1, col - 1));
            document.ApplyModification(DocumentModificationType.TextReplace, offset, 0, arg);
        }

        /// <summary>
        /// Inserts the ambience text for parameter into the method's parameter list, adds a comma
        /// on the correct side, and writes the inserted length to diff.
        /// </summary>
        internal static void InsertParameterText(Document document,
            IProjectFile projectFile, IParameter parameter,
            string parameterComment, IRegion region, IMethod method,
            ref int diff)
        {
            AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);
            string newText = ambience.Convert(parameter);

            int line = region.StartLine;
            int column = region.StartColumn;

            int numParams = method.Parameters.Count;

            // Optional and params parameters go at the end of region and get a leading ", " when
            // the method already has parameters.
            if (parameter.IsOptional || parameter.IsParams)
            {
                line = region.EndLine;
                column = region.EndColumn;
                if (numParams > 0)
                {
                    newText = ", " + newText;
                }

                if (parameter.IsOptional)
                {
                    newText = newText + " = ";
                    // The default value is the part of parameterComment after its first comma, or
                    // the whole string if it has none. For example, "int,5" yields " = 5".
                    newText +=
                        parameterComment.IndexOf(',') >= 0 ?
                        parameterComment.Substring(
                        parameterComment.IndexOf(',') + 1) : parameterComment;
                }
            }
            else
            {
                if (numParams > 0)
                {
                    // When CompareTo ranks the last existing parameter's region above region, the
                    // new text comes before existing parameters and takes a trailing comma.
                    if (method.Parameters[numParams - 1].Region.CompareTo(region) > 0)
                    {
                        newText = newText + ", ";
                    }
                    else
                    {
                        // Walks back over trailing optional and params parameters. If the last
                        // parameter is neither, i stays at numParams - 1 and the text is added
                        // after it with a leading comma. Otherwise the text goes ahead of those
                        // trailing parameters with a trailing comma. If all parameters are
                        // optional or params, i ends at -1 and the trailing-comma case applies.
                        int i = numParams - 1;
                        IParameter p = method.Parameters[i];
                        while (i >= 0 && (p.IsOptional || p.IsParams))
                        {
                            if (--i < 0)
                            {
                                break;
                            }

                            p = method.Parameters[i];
                        }

                        if (i == numParams - 1)
                        {
                            newText = ", " + newText;
                        }
                        else
                        {
                            newText = newText + ", ";
                        }
                    }
                }
            }

            InsertTextAtLineColumn(document, newText, line, column);
            diff = newText.Length;
        }

        /// <summary>
        /// Inserts a parameter built from the local variable into the delegate method's list at
        /// region's start and reports its length through diff.
        /// </summary>
        internal static void InsertParameterDeclaration(IMethod delegateMethod,
            ILocalVariable localVariable, IRegion region, IProjectFile projectFile,
            Document document, bool withParams, string newText, out int diff)
        {
            AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);
            string memberLocalVarDelegateName = SuggestCorrectedSnippetHelper.GetMemberParameterUniqueName(
                localVariable.Name, delegateMethod);

            // A null name is passed to the ambience when the unique name equals the variable's own
            // name, or when the delegate method is the variable's parent.
            if (localVariable.Name == memberLocalVarDelegateName ||
                delegateMethod.Equals(localVariable.Parent))
            {
                memberLocalVarDelegateName = null;
            }

            string parameterToUpdate = ambience.ConvertToParameter(localVariable,
                withParams, newText, memberLocalVarDelegateName);

            // A separator is only added when the method already has parameters: a leading comma
            // when withParams is set, otherwise a trailing one.
            if (delegateMethod.Parameters.Count > 0)
            {
                if (withParams)
                {
                    parameterToUpdate = ", " + parameterToUpdate;
                }
                else
                {
                    parameterToUpdate += ", ";
                }
            }

            InsertTextAtLineColumn(document, parameterToUpdate, region.StartLine,
                region.StartColumn);
            diff = parameterToUpdate.Length;
        }

        /// <summary>
        /// Finds the line's bounds by moving the caret with line-start and line-end edit actions,
        /// so the selection is left at the line end. A line is blank when the text between them is
        /// empty after trimming.
        /// </summary>
        internal static bool IsLineBlank(SyntaxEditor syntaxEditor, int line)
        {
            Position position = new Position();
            position.Set(line - 1, 0);
            Document document = syntaxEditor.Document;
            syntaxEditor.SelectedView.Selection.StartOffset =
                document.ConvertPositionToOffset(position);
            syntaxEditor.SelectedView.RaiseEditAction(new MoveToLineStartAction());
            int startOffset = syntaxEditor.SelectedView.Selection.StartOffset;
            syntaxEditor.SelectedView.RaiseEditAction(new MoveToLineEndAction());
            int startOffset2 = syntaxEditor.SelectedView.Selection.StartOffset;
            string text = document.GetText(startOffset, startOffset2 - startOffset).Trim();

            return text.Length <= 0;
        }

        /// <summary>
        /// Removes from the end of the previous line through the end of the given line. This takes
        /// out the preceding line break and the line's text, so the following lines move up by one.
        /// Line must be at least 2, because the start position is built from line - 2.
        /// </summary>
        internal static void DeleteLine(SyntaxEditor syntaxEditor, int line)
        {
            Position position = new Position();
            position.Set(line - 1 - 1, 0);
            Document document = syntaxEditor.Document;
            syntaxEditor.SelectedView.Selection.StartOffset =
                document.ConvertPositionToOffset(new Position(line - 1 - 1, 0));
            syntaxEditor.SelectedView.RaiseEditAction(new MoveToLineEndAction());
            int startOffset = syntaxEditor.SelectedView.Selection.StartOffset;
            syntaxEditor.SelectedView.Selection.StartOffset =
                document.ConvertPositionToOffset(new Position(line - 1, 0));
            syntaxEditor.SelectedView.RaiseEditAction(new MoveToLineEndAction());
            int startOffset2 = syntaxEditor.SelectedView.Selection.StartOffset;

            document.ApplyModification(DocumentModificationType.TextRemove, startOffset,
                startOffset2 - startOffset);
        }
	}
}
