/*
 * Removes the blank line that follows a "///" documentation header. Correct reads the reported
 * line and walks down while each line starts with "///", leaving the range on the first line that
 * does not. If that line is whitespace only and holds a line break, the range is replaced with
 * empty text; otherwise CirCorrectException is thrown.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Mapper;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules
{
    [Serializable]
    public sealed class SA1506ElementDocumentationHeadersMustNotBeFollowedByBlankLine : LayoutRulesCorrectBase
    {
        private const string _strRemoveTheBlankLineFollowingTheDocumentationHeader = "Remove the blank line following the documentation header";
        private const string _strRemoveTheBlankLineFollowingTheDocumentationHeaderCorrectDescription = "Remove the blank line following the documentation header.";

        public SA1506ElementDocumentationHeadersMustNotBeFollowedByBlankLine(Mapper.ViolationRule parentRule)
            : base(parentRule)
        { }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { _strRemoveTheBlankLineFollowingTheDocumentationHeader };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return _strRemoveTheBlankLineFollowingTheDocumentationHeaderCorrectDescription;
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
                    try
                    {
                        // Each step makes the range run from column 1 of the next line to column 1
                        // of the line after it, so when the walk stops the range covers one whole
                        // line, including its line break.
                        while (_line != null && _line.Length > 0 && _line.TrimStart().StartsWith("///"))
                        {
                            _correctRange.StartColumn = 1;
                            _correctRange.StartLine += 1;
                            _correctRange.EndLine = _correctRange.StartLine + 1;
                            _correctRange.EndColumn = 1;
                            _line = _projectFile.GetLineText(_correctRange);
                        }
                    }
                    catch (Exception)
                    { }

                    // Whitespace-only text without CR or LF, such as trailing spaces at the end of
                    // the file, is not removed. If the reported line itself is not "///", the walk
                    // never runs and the range is the widened original.
                    if (_line != null && _line.Length > 0 && _line.TrimStart().Length == 0 && (_line.IndexOf('\r') >= 0 || _line.IndexOf('\n') >= 0))
                    {
                        _projectFile.ReplaceCodeBlock(_correctRange, string.Empty);
                        return true;
                    }
                    throw new CirCorrectException("Internal error - The blank line following the documentation header not found.");
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }
            return false;
        }
    }
}
