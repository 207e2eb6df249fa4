using App.Support;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    /// <summary>
    /// Correct violation SA1114.
    /// </summary>
    [System.Serializable]
    public sealed class SA1114ParameterListMustFollowDeclaration : ReadabilityRulesCorrectBase
    {
        #region Private Constants
        /// <summary>
        /// The option list always holds this single entry; correctionOptionIndex is not read by
        /// Correct.
        /// </summary>
        private const string CorrectionOption = "Move the parameter list on the same line as the opening bracket";
        private const string CorrectionDescription = "Move the parameter list on the same line as the opening bracket.";
        #endregion

        #region Constructors

        /// <summary>Initialize an instance of the <see cref="SA1114ParameterListMustFollowDeclaration"/> class.</summary>
        /// <param name="parentRule">Specifies the rule that has been violated.</param>
        public SA1114ParameterListMustFollowDeclaration(ViolationRule parentRule) : base(parentRule) { }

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
                        // The previous block is read before the checks and uses loc itself, not a
                        // copy.
                        string codeBlock = ElementDeclarationHelper.GetLineBeforeText(fileInfo, loc);

                        //remove blank line before parameter list
                        if (lineText.Trim().Length > 0)
                        {
                            // Only an all-whitespace previous block counts as the blank line to
                            // remove.
                            if (codeBlock.Trim().Length == 0)
                            {
                                // Start and end at column 1 on consecutive lines remove exactly
                                // one line break, so the line keeps its own indentation.
                                loc.StartColumn = 1;
                                loc.EndColumn = 1;
                                loc.EndLine = loc.StartLine + 1;

                                fileInfo.ReplaceCodeBlock(loc, string.Empty);

                                return true;
                            }
                        }

                        // Thrown when the flagged line is whitespace-only or the previous block is
                        // not blank.
                        throw new CirCorrectException("Internal error - The blank line symbol not found.");
                    }
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }
        #endregion
    }
}
