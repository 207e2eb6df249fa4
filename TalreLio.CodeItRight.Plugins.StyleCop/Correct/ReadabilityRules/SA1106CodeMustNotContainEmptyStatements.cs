/*
 * Deletes a redundant semicolon reported by a style violation. Correct maps the parent rule to a
 * file and region and reads the text of the violation line through a copy of the region that is
 * widened by one column. It scans that line with a regex for a semicolon that follows another
 * semicolon or a closing brace, and takes the first match ending at or after the reported start
 * column. The last semicolon of that match is replaced with empty text. It returns true after the
 * edit and false when there is no parent rule or no usable match, and it throws
 * CirCorrectException when the file is missing or when no match exists but the trimmed line still
 * ends in a semicolon.
 */
using System;
using System.Text.RegularExpressions;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    [Serializable]
    public sealed class SA1106CodeMustNotContainEmptyStatements
        : ReadabilityRulesCorrectBase
    {
        #region Options
        private const string option_RemoveSemicolon = "Remove the unneeded semicolon";
        private const string desc_RemoveSemicolon = "Remove the unneeded semicolon.";
        #endregion

        #region Correct - Constructors

        public SA1106CodeMustNotContainEmptyStatements(ViolationRule parentRule)
            : base(parentRule) { }

        #endregion

        #region Correct - Property

        /// <summary>
        /// Matches `;` or `}`, then optional whitespace, then `;`; in "x = 1;;" it matches ";;" at
        /// index 5 with length 2.
        /// </summary>
        private static readonly Regex ManySemicolonRegex = new Regex(@"(;|})\s*;", RegexOptions.Compiled);

        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { option_RemoveSemicolon }; }
        }

        public override string CorrectDescription
        {
            get { return desc_RemoveSemicolon; }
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
                    // Only the copy is widened; the untouched errorRegionInfo is still used later
                    // for its StartColumn.
                    changedRegionInfo.EndColumn++;
                    changedRegionInfo.EndOffset++;
                    string codeLine = projectFileInfo.GetLineText(changedRegionInfo);

                    if (codeLine != null)
                    {
                        if (codeLine.Length > 0)
                        {
                            // The matched char class
                            Match matchSemicolonClass = ManySemicolonRegex.Match(codeLine);
                            // Skip matches that end before the reported violation column.
                            while (matchSemicolonClass.Success
                                && matchSemicolonClass.Index + matchSemicolonClass.Length < errorRegionInfo.StartColumn)
                            {
                                // Searching again from one character past the previous match start
                                // finds overlapping matches, so ";;;" yields a match at index 0
                                // and then one at index 1.
                                matchSemicolonClass = ManySemicolonRegex.Match(codeLine, matchSemicolonClass.Index + 1);
                            }
                            if (matchSemicolonClass != null)
                            {
                                if (matchSemicolonClass.Success)
                                {
                                    // The regular expression class index
                                    if (matchSemicolonClass.Groups.Count > 0)
                                    {
                                        // Group 0 is the whole match, so this is the zero-based
                                        // index just past it; for "x = 1;;" that is 7.
                                        int lastSemicolonIndex = matchSemicolonClass.Groups[0].Index
                                            + matchSemicolonClass.Groups[0].Length;

                                        // The edit is abandoned without change unless the
                                        // character just before that index is a semicolon.
                                        if (lastSemicolonIndex < 0
                                            || codeLine[lastSemicolonIndex - 1] != ';')
                                        {
                                            return false;
                                        }

                                        // Read as a column counted from 1, the index past the
                                        // match selects the match's last character; for "x = 1;;"
                                        // the region becomes columns 7 to 8, the second semicolon
                                        // only.
                                        changedRegionInfo.StartColumn = lastSemicolonIndex;
                                        changedRegionInfo.EndColumn = lastSemicolonIndex + 1;

                                        projectFileInfo.ReplaceCodeBlock(changedRegionInfo, String.Empty);

                                        return true;
                                    }
                                }
                            }
                            // Reached when no match at or after the violation column exists; a
                            // line ending in a semicolon is treated as an internal error, and any
                            // other line falls through to return false.
                            if (codeLine.Trim().EndsWith(";"))
                            {
                                throw new CirCorrectException("Internal error - The statement context not found.");
                            }
                        }
                    }
                }
                else
                {
                    throw new CirCorrectException("Internal error - The element location not found.");
                }
            }

            // Also reached for a null or empty line when no exception was raised.
            return false;
        }

        #endregion
    }
}
