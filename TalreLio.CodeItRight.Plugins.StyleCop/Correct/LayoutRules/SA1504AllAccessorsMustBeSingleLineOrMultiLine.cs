/*
 * Splits a one-line property or indexer accessor such as "get { return x; }" across several lines.
 * Correct reads the reported line with the range widened by one column, finds the first "{" and
 * "}", and only proceeds when the line contains "get " or "set " and both brackets. It then calls
 * the ElementDeclarationHelper shift methods in order: at the closing bracket, after the opening
 * bracket, then at the opening bracket, each time setting a column on the cloned range. Working
 * from right to left means each later call uses columns that lie before the text already edited.
 */
using System;
using App.Support;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Mapper;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules
{
    [Serializable]
    public sealed class SA1504AllAccessorsMustBeSingleLineOrMultiLine : LayoutRulesCorrectBase
    {
        private const string _strExpandPropertyIndexerAccessorAcrossMultipleLines = "Expand property/indexer accessor across multiple lines";
        private const string _strExpandPropertyIndexerAccessorAcrossMultipleLinesCorrectDescription = "Expand property/indexer accessor across multiple lines.";

        public SA1504AllAccessorsMustBeSingleLineOrMultiLine(Mapper.ViolationRule parentRule)
            : base(parentRule)
        { }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { _strExpandPropertyIndexerAccessorAcrossMultipleLines };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return _strExpandPropertyIndexerAccessorAcrossMultipleLinesCorrectDescription;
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
                    if (_line != null)
                    {
                        // IndexOf gives -1 when a bracket is absent; the test below needs values
                        // above 0, so a bracket at index 0 is handled like a missing one and ends
                        // in the exception.
                        int _openBracket = _line.IndexOf('{');
                        int _closeBracket = _line.IndexOf('}');
                        // The trailing space is required, so "get{" does not match and leads to
                        // the exception below.
                        if (_line.IndexOf("get ") >= 0 || _line.IndexOf("set ") >= 0)
                        {
                            if (_openBracket > 0 && _closeBracket > 0)
                            {
                                // For "    get { return x; }" the open bracket is at 8 and the
                                // close bracket at 20; _endContent is everything before "}",
                                // including "{" and the body, while _restContent is everything
                                // after "{".
                                var _beginContent = _line.Substring(0, _openBracket);
                                var _endContent = _line.Substring(0, _closeBracket);
                                var _restContent = _line.Substring(_openBracket + 1);
                                var _align = ElementDeclarationHelper.BeforeLineText(_line);
                                // Returns false without editing when HasContent finds nothing
                                // before "}" or nothing after "{".
                                if (ElementDeclarationHelper.HasContent(_endContent) && ElementDeclarationHelper.HasContent(_restContent))
                                {
                                    // Column 21 in the example, the 1-based column of "}".
                                    _correctRange.StartColumn = _closeBracket + 1;
                                    ElementDeclarationHelper.LeftShiftPreviousText(_projectFile, _correctRange, _align);

                                    var _accessorContent = _line.Substring(_openBracket + 1, _closeBracket - _openBracket - 1);
                                    // An empty accessor such as "{ }" gets only the
                                    // closing-bracket shift above.
                                    if (_accessorContent.TrimStart().Length > 0)
                                    {
                                        // In the example, if BeforeLineTextLength(_restContent)
                                        // gives 1, EndColumn is 11, the 1-based column of "r" in
                                        // "return".
                                        _correctRange.EndColumn = _openBracket + 2 + ElementDeclarationHelper.BeforeLineTextLength(_restContent);
                                        ElementDeclarationHelper.RightShiftNextText(_projectFile, _correctRange, _align + ElementDeclarationHelper.Space);

                                        _correctRange.StartColumn = _openBracket + 1;
                                        // The shift at the opening bracket (column 9 in the
                                        // example) is skipped when HasContent finds nothing before
                                        // it.
                                        if (ElementDeclarationHelper.HasContent(_beginContent))
                                        {
                                            ElementDeclarationHelper.LeftShiftPreviousText(_projectFile, _correctRange, _align);
                                        }
                                    }
                                    return true;
                                }
                                return false;
                            }
                        }
                        throw new CirCorrectException("Internal error - The open or close curly bracket symbols not found.");
                    }
                    return false;
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }
            return false;
        }
    }
}
