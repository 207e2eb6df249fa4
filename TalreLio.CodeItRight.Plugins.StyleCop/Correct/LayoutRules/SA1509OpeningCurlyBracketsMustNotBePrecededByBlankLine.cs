/*
 * Deletes the one blank line directly above an opening curly bracket. Correct reads the reported
 * line, requires its first non-blank character to be "{", moves the range to the previous line and
 * reads it. If that line is whitespace only and contains CR or LF, its full range, including the
 * line break, is replaced with empty text. Each call removes at most one line, so several blank
 * lines above the bracket need one call each.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Mapper;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules
{
    [Serializable]
    public sealed class SA1509OpeningCurlyBracketsMustNotBePrecededByBlankLine : LayoutRulesCorrectBase
    {
        private const string _strRemoveTheBlankLinePrecedingTheOpeningCurlyBracket = "Remove the blank line preceding the opening curly bracket";
        private const string _strRemoveTheBlankLinePrecedingTheOpeningCurlyBracketCorrectDescription = "Remove the blank line preceding the opening curly bracket.";

        public SA1509OpeningCurlyBracketsMustNotBePrecededByBlankLine(Mapper.ViolationRule parentRule)
            : base(parentRule)
        { }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { _strRemoveTheBlankLinePrecedingTheOpeningCurlyBracket };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return _strRemoveTheBlankLinePrecedingTheOpeningCurlyBracketCorrectDescription;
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
                    var _correctRange = (Sdk.Core.Reflection.IRegionInfo)_range.Clone();
                    _correctRange.EndColumn += 1;
                    _correctRange.EndOffset += 1;
                    var _line = _projectFile.GetLineText(_correctRange);
                    if (_line != null && _line.Length > 0)
                    {
                        // A null or empty line, one not starting with "{", or a StartLine of 0 or
                        // less all reach the "opening curly bracket symbol not found" exception at
                        // the end.
                        if (_line.TrimStart().StartsWith("{"))
                        {
                            // check blank lines
                            if (_correctRange.StartLine > 0)
                            {
                                try
                                {
                                    _correctRange.StartColumn = 1;
                                    _correctRange.StartLine = _correctRange.StartLine - 1;
                                    // The first read covers only the previous line, from column 1
                                    // to column 1 on that same line.
                                    _correctRange.EndLine = _correctRange.StartLine;
                                    _correctRange.EndColumn = 1;
                                    _line = _projectFile.GetLineText(_correctRange);
                                }
                                catch (Exception)
                                { }
                                // Same blank test as for documentation headers: text of only
                                // spaces or tabs without a line break does not count.
                                if (_line != null && _line.Length > 0 && _line.TrimStart().Length == 0 && (_line.IndexOf('\r') >= 0 || _line.IndexOf('\n') >= 0))
                                {
                                    _correctRange.StartColumn = 1;
                                    // Extending the end to column 1 of the next line makes the
                                    // deleted range take in the blank line's break, so the bracket
                                    // line moves up by one.
                                    _correctRange.EndLine = _correctRange.StartLine + 1;
                                    _correctRange.EndColumn = 1;
                                    _projectFile.ReplaceCodeBlock(_correctRange, string.Empty);
                                    return true;
                                }
                                throw new CirCorrectException("Internal error - The blank line not found.");
                            }
                        }
                    }
                    throw new CirCorrectException("Internal error - The opening curly bracket symbol not found.");
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }
            return false;
        }
    }
}
