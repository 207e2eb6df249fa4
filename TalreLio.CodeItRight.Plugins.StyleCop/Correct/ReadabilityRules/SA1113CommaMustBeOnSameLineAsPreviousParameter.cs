using App.Support;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    /// <summary>
    /// Correct violation SA1113.
    /// </summary>
    [System.Serializable]
    public sealed class SA1113CommaMustBeOnSameLineAsPreviousParameter : ReadabilityRulesCorrectBase
    {
        #region Private Constants
        /// <summary>
        /// The option list always holds this single entry; correctionOptionIndex is not read by
        /// Correct.
        /// </summary>
        private const string CorrectionOption = "Move the comma on the same line as the previous parameter";
        private const string CorrectionDescription = "Move the comma on the same line as the previous parameter.";
        #endregion

        #region Constructors

        /// <summary>Initialize an instance of the <see cref="SA1113CommaMustBeOnSameLineAsPreviousParameter"/> class.</summary>
        /// <param name="parentRule">Specifies the rule that has been violated.</param>
        public SA1113CommaMustBeOnSameLineAsPreviousParameter(ViolationRule parentRule) : base(parentRule) { }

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
                        // Only a line whose trimmed text ends with a comma is edited; any other
                        // line throws below.
                        if (lineText.Trim().EndsWith(","))
                        {
                            // The helper receives loc directly, so any change it makes to the
                            // region affects the edit range set next.
                            string codeBlock = ElementDeclarationHelper.GetLineBeforeText(fileInfo, loc);

                            //remove blank line after code block
                            loc.StartColumn = codeBlock.Length - 1;
                            // Unlike the other fixes, no one is added here, so the end column is
                            // the zero-based last non-space index itself.
                            loc.EndColumn = ElementDeclarationHelper.GetLastNonSpaceIndex(lineText);
                            // The range crosses into the next line, so removing it joins the two
                            // lines.
                            loc.EndLine = loc.StartLine + 1;

                            fileInfo.ReplaceCodeBlock(loc, string.Empty);

                            return true;
                        }

                        throw new CirCorrectException("Internal error - The comma symbol not found.");
                    }
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }
        #endregion
    }
}
