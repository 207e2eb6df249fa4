/*
 * Deletes a blank line that sits directly above a closing brace. Correct reads the reported line,
 * checks that its trimmed text starts with "}", then reads the line above it. If that line is only
 * whitespace and ends in a line break, the range from column 1 of that line to column 1 of the
 * brace line is replaced with empty text. The method returns false only when there is no parent
 * rule; every other failure throws CirCorrectException.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Mapper;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules
{
    /// <summary>
    /// Same steps as the opening-brace fix, applied to a blank line directly above a closing brace.
    /// </summary>
    [Serializable]
    public sealed class SA1508ClosingCurlyBracketsMustNotBePrecededByBlankLine : LayoutRulesCorrectBase
    {
        private const string _strRemoveTheBlankLinePrecedingTheClosingCurlyBracket = "Remove the blank line preceding the closing curly bracket";
        private const string _strRemoveTheBlankLinePrecedingTheClosingCurlyBracketCorrectDescription = "Remove the blank line preceding the closing curly bracket.";

        public SA1508ClosingCurlyBracketsMustNotBePrecededByBlankLine(Mapper.ViolationRule parentRule)
            : base(parentRule)
        { }

        /// <summary>
        /// There is a single option, so Correct never reads correctionOptionIndex.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { _strRemoveTheBlankLinePrecedingTheClosingCurlyBracket };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return _strRemoveTheBlankLinePrecedingTheClosingCurlyBracketCorrectDescription;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                Sdk.Core.Reflection.IProjectFileInfo _projectFile;
                Sdk.Core.Reflection.IRegionInfo _range;
                MapperHelper.ExtractFileAndRegion(ParentRule, out _projectFile, out _range);
                if (_projectFile != null)
                {
                    // Works on a clone, so the range held by the parent rule is not changed by the
                    // edits below.
                    var _correctRange = (Sdk.Core.Reflection.IRegionInfo)_range.Clone();
                    // Widens the range by one column and one offset, so the character at the
                    // reported end column is part of the text that is read.
                    _correctRange.EndColumn += 1;
                    _correctRange.EndOffset += 1;
                    var _line = _projectFile.GetLineText(_correctRange);
                    if (_line != null && _line.Length > 0)
                    {
                        // Leading whitespace is ignored, so an indented brace still counts.
                        if (_line.TrimStart().StartsWith("}"))
                        {
                            // check blank lines
                            if (_correctRange.StartLine > 0)
                            {
                                // As in the opening-brace fix, a failed read leaves _line
                                // unchanged and the blank-line test below decides whether to
                                // throw.
                                try
                                {
                                    _correctRange.StartColumn = 1;
                                    _correctRange.StartLine = _correctRange.StartLine - 1;
                                    _correctRange.EndLine = _correctRange.StartLine + 1;
                                    _correctRange.EndColumn = 1;
                                    _line = _projectFile.GetLineText(_correctRange);
                                }
                                catch (Exception)
                                { }
                                // The line must hold only whitespace and still contain a line
                                // break, so a line with code on it is never removed.
                                if (_line != null && _line.Length > 0 && _line.TrimStart().Length == 0 && (_line.IndexOf('\r') >= 0 || _line.IndexOf('\n') >= 0))
                                {
                                    _correctRange.StartColumn = 1;
                                    // Removes the blank line together with its line break; the
                                    // brace line keeps its position and indentation.
                                    _correctRange.EndLine = _correctRange.StartLine + 1;
                                    _correctRange.EndColumn = 1;
                                    _projectFile.ReplaceCodeBlock(_correctRange, string.Empty);
                                    return true;
                                }
                                // Reached when the line above has visible text or no line break.
                                throw new CirCorrectException("Internal error - The blank line not found.");
                            }
                        }
                    }
                    throw new CirCorrectException("Internal error - The closing curly bracket symbol not found.");
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }
            return false;
        }
    }
}
