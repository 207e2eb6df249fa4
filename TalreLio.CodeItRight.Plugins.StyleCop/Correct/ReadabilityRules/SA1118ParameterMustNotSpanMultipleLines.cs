/*
 * Automatic correction for SA1118 violations: Correct finds the violation, reads its line and
 * tries three edits in turn, each replacing a computed region with an empty string. The first edit
 * runs when the trimmed line starts with one of seven leading symbols, the second when the line
 * before starts with a comma, and the third when the line after ends with a closing brace. The
 * first edit that matches returns true. A missing parent rule returns false, while a missing file,
 * an empty line or no matching case throws CirCorrectException.
 */
using App.Support;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    /// <summary>
    /// Correct violation SA1118.
    /// </summary>
    [System.Serializable]
    public sealed class SA1118ParameterMustNotSpanMultipleLines : ReadabilityRulesCorrectBase
    {
        #region Private Constants
        /// <summary>
        /// This is the only entry of AutoCorrectionOptions, so index 0 is the only option.
        /// </summary>
        private const string CorrectionOption = "Move the parameters on the same line as the first parameter";
        private const string CorrectionDescription = "Move the parameters on the same line as the first parameter.";
        #endregion

        #region Constructors

        /// <summary>Initialize an instance of the <see cref="SA1118ParameterMustNotSpanMultipleLines"/> class.</summary>
        /// <param name="parentRule">Specifies the rule that has been violated.</param>
        public SA1118ParameterMustNotSpanMultipleLines(ViolationRule parentRule) : base(parentRule) { }

        #endregion

        #region Public Properties

        /// <summary>Gets an array containing the options of auto-correct for the specified rule violation.</summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Each get builds a new one-element array, so a caller that changes it doesn't
                // alter later results.
                return new[] { CorrectionOption };
            }
        }

        /// <summary>
        /// Gets the description of the correction how it will solve the violated rule.
        /// </summary>
        /// <value>The description of the correction.</value>
        public override string CorrectDescription
        {
            get
            {
                return CorrectionDescription;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Applies the correction to the location of the violated rule.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            // Without a parent rule there is no location to edit, so false is returned and nothing
            // is thrown.
            if (ParentRule != null)
            {
                //read location details
                IProjectFileInfo fileInfo;
                IRegionInfo region;

                ParentRule.ResolveElementLocation(out fileInfo, out region);

                // Only fileInfo is checked here; region is used as it comes.
                if (fileInfo == null)
                    throw new CirCorrectException("Internal error - The element location not found.");
                
                //location details
                IRegionInfo loc = (IRegionInfo)region.Clone();

                // The end is pushed one column and one offset further before the line is read and
                // before the start and end of the region are reset below.
                loc.EndColumn = loc.EndColumn + 1;
                loc.EndOffset = loc.EndOffset + 1;

                string lineText = fileInfo.GetLineText(loc);

                // A null or empty line falls through to the final exception.
                if (lineText != null)
                {
                    if (lineText.Length > 0)
                    {
                        if (lineText.Trim().Length > 0)
                        {
                            //set the region of text to replace
                            IRegionInfo region2 = null;
                            string codeBlock = null;
                            // The line is trimmed once and reused for all seven prefix checks.
                            string trimmedLine = lineText.Trim();

                            //remove blank line in code block
                            if (trimmedLine.StartsWith(",") || trimmedLine.StartsWith("{") || 
                                trimmedLine.StartsWith("(") || trimmedLine.StartsWith("|") || 
                                trimmedLine.StartsWith("&") || trimmedLine.StartsWith("+") || 
                                trimmedLine.StartsWith("?"))
                            {
                                // For example, a 20-character line starting with "(" gets
                                // StartColumn 19, and EndColumn is the last non-space index of the
                                // next line plus 1, so the region spans into the following line.
                                region2 = (IRegionInfo)loc.Clone();

                                //get blank line
                                codeBlock = ElementDeclarationHelper.GetLineAfterText(fileInfo, region2);

                                //replace line
                                loc.StartColumn = lineText.Length - 1;
                                loc.EndColumn = ElementDeclarationHelper.GetLastNonSpaceIndex(codeBlock) + 1;
                                loc.EndLine = loc.StartLine + 1;

                                fileInfo.ReplaceCodeBlock(loc, string.Empty);

                                return true;
                            }

                            //remove blank line before code block
                            region2 = (IRegionInfo)loc.Clone();
                            // The helper is given region2 rather than loc, so loc keeps the start
                            // and end set above.
                            codeBlock = ElementDeclarationHelper.GetLineBeforeText(fileInfo, region2);

                            if (codeBlock.Trim().StartsWith(","))
                            {
                                // The start column comes from the previous line's length and the
                                // end column from the current line's last non-space index.
                                loc.StartColumn = codeBlock.Length - 1;
                                loc.EndColumn = ElementDeclarationHelper.GetLastNonSpaceIndex(lineText) + 1;
                                // StartLine is taken from region2 after the helper call, so the
                                // region begins on the line that region2 reports.
                                loc.StartLine = region2.StartLine;

                                fileInfo.ReplaceCodeBlock(loc, string.Empty);

                                return true;
                            }

                            //remove blank line after code block
                            region2 = (IRegionInfo)loc.Clone();
                            // This case is reached only if neither of the earlier cases matched.
                            codeBlock = ElementDeclarationHelper.GetLineAfterText(fileInfo, region2);

                            // The region is built the same way as in the first case, ending on the
                            // next line.
                            if (codeBlock.Trim().EndsWith("}"))
                            {
                                loc.StartColumn = lineText.Length - 1;
                                loc.EndColumn = ElementDeclarationHelper.GetLastNonSpaceIndex(codeBlock) + 1;
                                loc.EndLine = loc.StartLine + 1;

                                fileInfo.ReplaceCodeBlock(loc, string.Empty);

                                return true;
                            }
                        }
                        else
                        {
                            // Only a whitespace-only line reaches this exception.
                            throw new CirCorrectException("Internal error - The comma symbol not found.");
                        }
                    }
                }

                // This is also reached when the line has text but none of the three cases matched.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // This is reached only when ParentRule is null.
            return false;
        }
        #endregion
    }
}
