using System;
using System.Text;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;
using ExpressionEvaluatorSupport;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace TalreLio.Refactoring.Utils
{
#region SaveDocumentSyntaxEditorHelper

    /// <summary>
    /// This class is a helper class used by the refactoring project.
    /// </summary>
    public sealed class SaveDocumentSyntaxEditorHelper
    {
        #region Constructors and Destructor

        /// <summary>
        /// Constructs a new SaveDocumentSyntaxEditorHelper instance.
        /// <remarks>Use the static methods instead.</remarks>
        /// </summary>
        public SaveDocumentSyntaxEditorHelper()
        {
        }
        
        #endregion
        
        #region Public Static Methods

        /// <summary>
        /// Replace text in the specified range.
        /// </summary>
        /// <param name="document">The document to be modified.</param>
        /// <param name="newText">The new text.</param>
        /// <param name="beginLine">The beginning line.</param>
        /// <param name="beginColumn">The beginning column.</param>
        /// <param name="endLine">The ending line.</param>
        /// <param name="endColumn">The ending column.</param>
        public static void ReplaceTextInRegion(Document document, string newText, int beginLine, int beginColumn, int endLine, int endColumn)
        {
            // Editor positions are zero-based while the region coordinates passed in are
            // one-based, hence the -1 on line and column.
            int beginOffset = document.ConvertPositionToOffset(new Position(beginLine - 1, beginColumn - 1));
            int endOffset = document.ConvertPositionToOffset(new Position(endLine - 1, endColumn - 1));
  
            // The old range is deleted first and the new text is inserted at the same start
            // offset. This gives two separate modifications: a Delete and then a Custom insert.
            document.DeleteText(DocumentModificationType.Delete, beginOffset, endOffset - beginOffset);
            document.ReplaceText(DocumentModificationType.Custom, beginOffset, 0, newText);
        }

        #endregion

        #region ReplaceTextInRegion-Subroutine-Refactoring----------------------
        internal static void DeleteTextInRegion(Document document, int beginLine, int beginColumn, int endLine, int endColumn)
        {
            Position begin = new Position(beginLine - 1, beginColumn - 1);
            Position end = new Position(endLine - 1, endColumn - 1);
            // Both positions are turned into offsets before any edit, so the end offset still
            // refers to the unchanged text.
            int beginOffset = document.ConvertPositionToOffset(begin);
            int endOffset = document.ConvertPositionToOffset(end);
            document.DeleteText(DocumentModificationType.Delete, beginOffset, endOffset - beginOffset);
        }

        #endregion

        #region UpdateIdentifierColumn------------------------------------------
        // It returns the number of line feeds in the text.
        internal static int CountNewLines(string text)
        {
            int retorno = 0;
            // Counts only '\n', so a "\r\n" pair counts once and a lone '\r' counts zero.
            StringBuilder sb = new StringBuilder(text);
            int sbLength = sb.Length;
            for (int i = 0; i < sbLength; i++)
            {
                if (sb[i] == '\n') retorno++;
            }
            return retorno;
        }

        // It updates the regions that follow the inserted text.
        internal static void ShiftRegionsAfterInsert(string text, IRegion region, int index, RegionListDictionary regionList)
        {
            // Only runs when the next region starts on the same line as the edited one. It walks
            // forward while regions stay on that line and begin to the right of the edit, since
            // only those change columns.
            if (regionList.Count - 1 > index && regionList[index + 1].StartLine == region.StartLine)
            {
                int v = index + 1;

                IRegion scope = regionList[v];

                while (region.StartLine == scope.StartLine && scope.StartColumn > region.StartColumn)
                {
                    // The shift is the new text length minus the old region width. For example,
                    // replacing a 3-column region with 7 characters moves later regions on the
                    // line right by 4.
                    int sum = text.Length - (region.EndColumn - region.StartColumn);
                    scope.StartColumn += sum;
                    scope.EndColumn += sum;

                    // Stops at the last list entry so the ++v below never reads past the end.
                    if (regionList.Count - 1 <= v)
                    {
                        break;
                    }
                    scope = regionList[++v];
                }
            }

            //We updates the EndColumn of the itemText.
            regionList[index].EndColumn = regionList[index].StartColumn + text.Length;

            //We updates the +1 lines of the document.
            int line = CountNewLines(text);
            // When the inserted text spans lines, every later region moves down by that many
            // lines, whatever its column.
            if (line > 0)
            {
                int count = regionList.Count;
                for (int i = index + 1; i < count; i++)
                {
                    IRegion regionItem = regionList[i];
                    regionItem.StartLine += line;
                    regionItem.EndLine += line;

                    // After the line shift above, this compares the already-shifted StartLine with
                    // the edited region's line. So a region moved onto that line also gets the
                    // column shift, and one that started on it does not.
                    if (region.StartLine == regionItem.StartLine)
                    {
                        if (regionItem.StartColumn > region.StartColumn)
                        {
                            int sum = text.Length - (region.EndColumn - region.StartColumn);
                            regionItem.StartColumn += sum;
                            regionItem.EndColumn += sum;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fixes all variable positions in the region list.
        /// </summary>
        public static void UpdateIdentifierColumn(int line, int offset, IRegion region, int index, RegionListDictionary regionList)
        {
            // Same walk as in ShiftRegionsAfterInsert, but with a caller-supplied offset and line
            // instead of one derived from inserted text. Regions at or left of region.StartColumn
            // are left alone.
            if (regionList.Count - 1 > index && regionList[index + 1].StartLine == line)
            {
                int teste = index + 1;

                IRegion scope = regionList[teste];

                while (line == scope.StartLine && scope.StartColumn > region.StartColumn)
                {
                    scope.StartColumn += offset;
                    scope.EndColumn += offset;

                    if (regionList.Count - 1 <= teste)
                    {
                        break;
                    }
                    scope = regionList[++teste];
                }
            }
        }

        /// <summary>
        /// Atualiza a posicao das variaveis existentes
        /// </summary>
        /// <param name="line">Linha atual</param>
        /// <param name="offset">Offset</param>
        /// <param name="index">Posicao no array</param>
        internal static void AdjustRegionEndColumns(int line, int offset, int index, RegionCollection regions, RegionListDictionary regionList)
        {
            // Only EndColumn is widened here, so later regions on the line keep their start and
            // grow in width.
            if (regions.Count - 1 > index && regions[index + 1].StartLine == line)
            {
                int teste = index + 1;

                // The first region looked at is keyed by regions[index + 1], while later
                // steps read regions[teste] directly.
                IRegion scope = regionList[regions[teste]];

                while (line == scope.StartLine)
                {
                    scope.EndColumn += offset;
                    if (regions.Count - 1 <= teste)
                    {
                        break;
                    }
                    scope = regions[++teste];
                }
            }
        }

        /// <summary>
        /// Atualiza o corpo da funcao
        /// </summary>
        internal static void ShiftRegionLines(int lineCount, int index, RegionListDictionary regionList)
        {
            // Moves every region after index down by lineCount lines. Columns are unchanged, and a
            // negative lineCount moves them up.
            int count = regionList.Count;

            for (int i = index + 1; i < count; i++)
            {
                IRegion region = regionList[i];
                region.StartLine += lineCount;
                region.EndLine = region.EndLine + lineCount;
            }
        }

        #endregion

        #region ModifyTheScopeForLocalVariables

        /// <summary>
        /// Removes the text of the local variable from the source code.
        /// </summary>
        /// <param name="localVariable">Instance of ILocalVariable.</param>
        /// <param name="document">Instance of Document.</param>
        internal static void DeleteLocalVariableText(ILocalVariable localVariable, Document document)
        {
            // Gets the region of the variable.
            bool scopeVar;
            // scopeVar is not used here. The whole region returned for the variable is removed,
            // from its start to its end position.
            IRegion aux = LocalVariableRegionCalculator.GetLocalVariableRegion(localVariable, out scopeVar);

            // Get Offset region.
            Position positionScope = new Position(aux.StartLine - 1, aux.StartColumn - 1);

            // Get Offset newRegion.
            Position positionNewRegion = new Position(aux.EndLine - 1, aux.EndColumn - 1);

            // Get Offset Scope.
            int offsetScope = document.ConvertPositionToOffset(positionScope);

            // Get Offset newRegion.
            int offsetNewRegion = document.ConvertPositionToOffset(positionNewRegion);

            // Remove.
            document.DeleteText(DocumentModificationType.Delete, offsetScope, offsetNewRegion - offsetScope);
        }

        /// <summary>
        /// Writes the declaration of a local variable under its new name.
        /// </summary>
        /// <param name="localVariable">Instance of ILocalVariable.</param>
        /// <param name="selectedItemProjectFile">Instance of IProjectFile - responsible for getting the language reference.</param>
        /// <param name="syntaxEditor">Instance of SyntaxEditor.</param>
        /// <param name="variablename">String with the name of the variable.</param>
        /// <param name="placeAfter">Set to true when the declaration is placed after the routine's last declaration.</param>
        internal static void WriteVariableDeclaration(ILocalVariable localVariable, IProjectFile selectedItemProjectFile, 
            SyntaxEditor syntaxEditor, string variablename, ref bool placeAfter)
        {
            // Gets the region of the variable.
            bool scopeVar;
            IRegion regionNew = LocalVariableRegionCalculator.GetLocalVariableRegion(localVariable, out scopeVar);

            // Get Offset newRegion.
            Position positionNewRegion = new Position();

            AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(selectedItemProjectFile);
            string this2 = ambience.ConvertToComment();
            Document documentNew = syntaxEditor.Document;
            if (scopeVar)
            {
                string text = string.Empty;
                string stringComment;

                // Column 0 of the statement's first line. The characters up to the statement's
                // start column are copied below as the indentation for the new line.
                positionNewRegion = new Position(((IScope)localVariable.Statement).Region.StartLine - 1, 0);

                int intoffsetScopeNew = documentNew.PositionToOffset(positionNewRegion);
                stringComment = documentNew.GetSubstring(intoffsetScopeNew, ((IScope)localVariable.Statement).Region.StartColumn - 1);

                if (localVariable is IVariable v)
                {
                    text = ambience.Convert(v);

                    // The new declaration goes after the last declared variable or constant of the
                    // routine. The routine is assumed to have at least one, otherwise Count - 1 is
                    // -1.
                    positionNewRegion = new Position(
                        ((IScope)((IRoutine)localVariable.Statement).Variables[((IRoutine)localVariable.Statement).Variables.Count - 1]).Region.EndLine - 1,
                        ((IScope)((IRoutine)localVariable.Statement).Variables[((IRoutine)localVariable.Statement).Variables.Count - 1]).Region.EndColumn - 1);
                }
                else
                {
                    text = ambience.Convert((ILocalConstant)localVariable);

                    positionNewRegion = new Position(
                        ((IScope)
                            ((IRoutine)localVariable.Statement).Constants[((IRoutine)localVariable.Statement).Constants.Count - 1]).Region
                            .EndLine - 1,
                        ((IScope)
                            ((IRoutine)localVariable.Statement).Constants[((IRoutine)localVariable.Statement).Constants.Count - 1]).Region
                            .EndColumn - 1);
                }
                
                int offsetNewRegion = documentNew.PositionToOffset(positionNewRegion);

                // Moves the caret to the end of the last declaration's line.
                syntaxEditor.SelectedView.Selection.StartOffset = offsetNewRegion;
                // MoveToLineEnd moves the selection to the end of that declaration's line. The
                // insert offset is then read back from the selection, not from the region.
                syntaxEditor.SelectedView.RaiseEditCommand(new MoveToLineEndCommand());

                // The inserted line has the form newline + indentation + comment marker +
                // declaration + space + comment marker + name.
                documentNew.ReplaceText(DocumentModificationType.Custom, syntaxEditor.SelectedView.Selection.StartOffset, 0,
                    Environment.NewLine + stringComment + this2 + text + " " + this2 + variablename);
                
                placeAfter = true;

                // The old declaration is deleted after the insert. The insert lies after it in the
                // text, so the region offsets still match the text being removed.
                DeleteLocalVariableText(localVariable, documentNew);
            }
            else
            {
                // Inserts at the end of the declaration first, then at the statement start. Doing
                // it in this order keeps the start offset valid, because the later edit sits
                // before the earlier one.
                positionNewRegion = new Position(((IScope)localVariable).Region.EndLine - 1, ((IScope)localVariable).Region.EndColumn - 1);

                int offsetCursorDestination = documentNew.PositionToOffset(positionNewRegion);
                documentNew.ReplaceText(DocumentModificationType.Custom, offsetCursorDestination, 0, " " + this2 + variablename);

                // Get Offset newRegion. First
                positionNewRegion = new Position(((IScope)localVariable.Statement).Region.StartLine - 1, ((IScope)localVariable.Statement).Region.StartColumn - 1);

                // Second offset solution.
                offsetCursorDestination = documentNew.PositionToOffset(positionNewRegion);

                // Comments out the original statement.
                documentNew.ReplaceText(DocumentModificationType.Custom, offsetCursorDestination, 0, this2);
            }
        }
        #endregion

        #region UpdateMethodPositionWithPlaceAfterTrue--------------------------
        internal static void InsertTextAtPosition(Document document, string text, int line, int column)
        {
            Position position = new Position(line - 1, column - 1);
            int offsetOld = document.ConvertPositionToOffset(position);
            document.ReplaceText(DocumentModificationType.Custom, offsetOld, 0, text);
        }

        internal static void InsertParameterText(Document document, IProjectFile projectFile, IParameter parameter, string defaultValue, IRegion region, IMethod method, ref int count)
        {
            string stringThis = AmbienceService.CurrentAmbience(projectFile).Convert(parameter);

            int line = region.StartLine;
            int column = region.StartColumn;

            int countVar = method.Parameters.Count;

            // The parameter is optional or is params
            if (parameter.IsOptional || parameter.IsParams)
            {
                // Optional and params parameters are appended at the end of the region, after any
                // existing parameters.
                line = region.EndLine;
                column = region.EndColumn;

                if (countVar > 0)
                {
                    stringThis = ", " + stringThis;
                }

                if (parameter.IsOptional)
                {

                    // If the default value holds a comma, only the part after the first comma is
                    // written. For example, "x,5" gives " = 5".
                    bool positionDoAnotherTrick = defaultValue.IndexOf(',') >= 0;
					
                    stringThis = stringThis + " = " + (positionDoAnotherTrick ? defaultValue.Substring(defaultValue.IndexOf(',') + 1) : defaultValue);
                }
            }
            else
            {
                //Vector with values
                if (countVar > 0 && ((IScope)method.Parameters[countVar - 1]).Region.CompareTo(region) <= 0)
                {
                    int i = countVar - 1;
                    IParameter param = method.Parameters[i];
                    // Steps back over trailing optional or params parameters. i ends at the last
                    // plain parameter, or at -1 if there is none.
                    while (i >= 0 && (param.IsOptional || param.IsParams))
                    {
                        if ((i = i - 1) < 0)
                        {
                            break;
                        }
                        param = method.Parameters[i];
                    }

                    // If no optional or params parameters trail, the new parameter goes after the
                    // others with a leading comma. Otherwise it goes before them with a trailing
                    // comma.
                    bool insertComma = (i + 1) != countVar;
					
                    if (!insertComma)
                    {
                        stringThis = ", " + stringThis;
                    }
                    else
                    {
                        stringThis = stringThis + ", ";
                    }

                }
                else if (countVar > 0)
                {
                    stringThis = stringThis + ", ";
                }
            }
            InsertTextAtPosition(document, stringThis, line, column);
            // count returns the length actually inserted, including any comma and space, so
            // callers can shift columns by it.
            count = stringThis.Length;
        }
        #endregion

        #region UpdateMethodPositionWithPlaceAfterFalse

        /// <summary>
        /// Inserts the local variable as a parameter of the method and returns the inserted length.
        /// </summary>
        internal static void BuildParameterText(IMethod method, ILocalVariable localVariable, IRegion region, IProjectFile projectFile, Document document, bool placeAfter, string value, out int count)
        {
            // Convert text.
            AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);

            // Get the name of the current parameter.
            string memberParameterUniqueName = SuggestCorrectedSnippetHelper.GetMemberParameterUniqueName(localVariable.Name, method);

            // No unique name is passed when the suggested name equals the variable's own name, or
            // when the variable already belongs to this method.
            if (string.Equals(localVariable.Name, memberParameterUniqueName) ||
                Equals(method, ((IMemberChild)localVariable).Parent))
            {
                memberParameterUniqueName = null;
            }

            string stringThis = ambience.ConvertToParameter(localVariable, placeAfter, value, memberParameterUniqueName);

            // If there are parameters in this method or parameter place before
            // insert a comma.
            if (method.Parameters.Count > 0)
            {
                // placeAfter picks which side gets the separator. Appended text needs a leading ",
                // " and prepended text a trailing one.
                if (placeAfter)
                {
                    stringThis = ", " + stringThis;
                }
                else
                {
                    stringThis = stringThis + ", ";
                }
            }

            InsertTextAtPosition(document, stringThis, region.StartLine, region.StartColumn);

            count = stringThis.Length;
        }
        #endregion

        #region ModifyTheScopeForLocalVariables-SubRoutine-Refactoring----------
        internal static bool IsLineBlank(SyntaxEditor syntaxEditor, int line)
        {
            // Position
            Position position = new Position(line - 1, 0);

            // Document
            Document document = syntaxEditor.Document;

            // Uses the editor's caret commands to find where the line's text starts after
            // indentation and where it ends. This moves the selection as a side effect.
            syntaxEditor.SelectedView.Selection.StartOffset = document.ConvertPositionToOffset(position);
            syntaxEditor.SelectedView.RaiseEditCommand(new MoveToLineStartAfterIndentationCommand());
            int startOffset = syntaxEditor.SelectedView.Selection.StartOffset;

            syntaxEditor.SelectedView.RaiseEditCommand(new MoveToLineEndCommand());
            int endOffset = syntaxEditor.SelectedView.Selection.StartOffset;

            // Whitespace left between indentation and line end still counts as blank.
            if (document.GetText(startOffset, endOffset - startOffset).Trim().Length > 0)
                return false;

            return true;
        }
        #endregion

        #region SubRoutine------------------------------------------------------
        /// <summary>
        /// This is a subroutine that removes the given line together with the
        /// line break that precedes it.
        /// </summary>
        /// <param name="syntaxEditor">Instance of SyntaxEditor.</param>
        /// <param name="line">The line to remove.</param>
        internal static void DeleteLine(SyntaxEditor syntaxEditor, int line)
        {
            // Document
            Document document = syntaxEditor.Document;

            // Moves to the end of the previous line.
            syntaxEditor.SelectedView.Selection.StartOffset = document.ConvertPositionToOffset(new Position(line - 1 - 1, 0));
            // Starting at the end of the previous line makes the deletion include the line break
            // before the target line. For line 1 this position would be -1.
            syntaxEditor.SelectedView.RaiseEditCommand(new MoveToLineEndCommand());
            int startOffset = syntaxEditor.SelectedView.Selection.StartOffset;

            // Moves to the end of the line itself.
            syntaxEditor.SelectedView.Selection.StartOffset = document.ConvertPositionToOffset(new Position(line - 1, 0));
            // The deletion ends before the target line's own break, so the following line moves up
            // onto the previous line.
            syntaxEditor.SelectedView.RaiseEditCommand(new MoveToLineEndCommand());
            int endOffset = syntaxEditor.SelectedView.Selection.StartOffset;

            //Removes the text.
            document.DeleteText(DocumentModificationType.Delete, startOffset, endOffset - startOffset);
        }
        #endregion
    }
#endregion
}
