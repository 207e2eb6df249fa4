using App.Support;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    /// <summary>
    /// Correct violation SA1116.
    /// </summary>
    [System.Serializable]
    public sealed class SA1116SplitParametersMustStartOnLineAfterDeclaration : ReadabilityRulesCorrectBase
    {
        #region Private Constants
        /// <summary>
        /// The option list always holds this single entry; correctionOptionIndex is not read by
        /// Correct.
        /// </summary>
        private const string CorrectionOption = "Move the first parameter on the line after the opening bracket";
        private const string CorrectionDescription = "Move the first parameter on the line after the opening bracket.";
        #endregion

        #region Constructors

        /// <summary>Initialize an instance of the <see cref="SA1116SplitParametersMustStartOnLineAfterDeclaration"/> class.</summary>
        /// <param name="parentRule">Specifies the rule that has been violated.</param>
        public SA1116SplitParametersMustStartOnLineAfterDeclaration(ViolationRule parentRule) : base(parentRule) { }

        #endregion

        #region Public Properties

        /// <summary>Gets an array containing the options of auto-correct for the specified rule violation.</summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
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
            if (ParentRule != null)
            {
                //read location details
                IProjectFileInfo fileInfo;
                IRegionInfo region;

                ParentRule.ResolveElementLocation(out fileInfo, out region);

                if (fileInfo == null)
                    throw new CirCorrectException("Internal error - The element location not found.");
                
                //location details
                IRegionInfo loc = (IRegionInfo)region.Clone();

                // Widening by one column and offset makes the line read include the character at
                // the reported end of the violation.
                loc.EndColumn = loc.EndColumn + 1;
                loc.EndOffset = loc.EndOffset + 1;

                string lineText = fileInfo.GetLineText(loc);

                if (lineText != null)
                {
                    if (lineText.Length > 0)
                    {
                        if (lineText.Trim().Length > 0)
                        {
                            //set the region of text to replace
                            IRegionInfo region2;
                            string codeBlock;

                            //remove blank line in code block
                            if (lineText.Trim().StartsWith(","))
                            {
                                // The helper works on a copy so loc keeps the flagged position.
                                region2 = (IRegionInfo)loc.Clone();

                                //get blank line
                                codeBlock = ElementDeclarationHelper.GetLineAfterText(fileInfo, region2);

                                //replace line
                                loc.StartColumn = lineText.Length - 1;
                                // One-based end column just past the last non-space character of
                                // the next block.
                                loc.EndColumn = ElementDeclarationHelper.GetLastNonSpaceIndex(codeBlock) + 1;
                                // Extending the end into the next line makes the removal merge
                                // both lines.
                                loc.EndLine = loc.StartLine + 1;

                                fileInfo.ReplaceCodeBlock(loc, string.Empty);

                                return true;
                            }

                            //remove blank line before code block
                            region2 = (IRegionInfo)loc.Clone();
                            codeBlock = ElementDeclarationHelper.GetLineBeforeText(fileInfo, region2);

                            if (codeBlock.Trim().StartsWith(","))
                            {
                                loc.StartColumn = codeBlock.Length - 1;
                                loc.EndColumn = ElementDeclarationHelper.GetLastNonSpaceIndex(lineText) + 1;
                                // Starting on the previous block's line makes the removed range
                                // cross the line break above.
                                loc.StartLine = region2.StartLine;

                                fileInfo.ReplaceCodeBlock(loc, string.Empty);

                                return true;
                            }

                            // The first parameter starts where the violation does: a line break
                            // and the line's indentation one level deeper go before it.
                            loc.EndColumn = loc.StartColumn;
                            fileInfo.ReplaceCodeBlock(loc, System.Environment.NewLine + ElementDeclarationHelper.BeforeLineText(lineText) + new string(' ', 4));

                            return true;
                        }
                        else
                        {
                            // Only a whitespace-only line reaches this exception.
                            throw new CirCorrectException("Internal error - The comma symbol not found.");
                        }
                    }
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }
        #endregion
    }
}
