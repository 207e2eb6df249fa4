using System;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.MaintainabilityRules
{
    /// <summary>
    /// Represents the SA1119StatementMustNotUseUnnecessaryParenthesis StyleCop correction.
    /// </summary>
    [Serializable]
    public sealed class SA1119StatementMustNotUseUnnecessaryParenthesis : MaintainabilityRulesCorrectBase
    {
        #region Constants

        /// <summary>
        /// The single option, so correctionOptionIndex is ignored by Correct.
        /// </summary>
        private const string RemoveCorrectionOption = "Remove the unnecessary parenthesis";

        private const string CorrectionDescription = "Remove the unnecessary parenthesis.";

        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="SA1119StatementMustNotUseUnnecessaryParenthesis"/> class.
        /// </summary>
        /// <param name="parentRule">The parent rule.</param>
        public SA1119StatementMustNotUseUnnecessaryParenthesis(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion


        #region ICorrect Members

        /// <summary>
        /// Gets a collection of strings that describes the single corrections for an architectural rule's violation.
        /// </summary>
        /// <value><see langword="string[]" />- A collection of strings that describes the single corrections for an architectural rule's violation.</value>
        /// <returns>A collection of strings that describes the single corrections for an architectural rule's violation.</returns>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new[]
                {
                    RemoveCorrectionOption
                };
            }
        }

        /// <summary>
        /// Gets the architectural rule's correction description.
        /// </summary>
        /// <value><see langword="string"/>- The architectural rule's correction description.</value>
        /// <returns>A string that represents the architectural rule's correction description.</returns>
        public override string CorrectDescription
        {
            get { return CorrectionDescription; }
        }

        /// <summary>
        /// Performs the correction.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
        /// <returns><see langword="true" />- The correction was successful; <see langword="false" />- The correction process failed.</returns>
        /// <exception cref="CirCorrectException"></exception>
        public override bool Correct(int correctionOptionIndex)
        {
            IProjectFileInfo projectInfo;
            IRegionInfo violationLocation;

            if (ParentRule != null)
            {
                ParentRule.ResolveElementLocation(out projectInfo, out violationLocation);

                if (projectInfo != null)
                {
                    // retrieve 2 edit spots; the opening and the closing paranthesis
                    var start = (IRegionInfo) violationLocation.Clone();
                    var end = (IRegionInfo) violationLocation.Clone();

                    // The end clone is moved to the last line so GetLineText returns the line
                    // holding the closing parenthesis when the expression spans lines.
                    end.StartLine = end.EndLine;

                    string startLineText = projectInfo.GetLineText(start);
                    string endLineText = projectInfo.GetLineText(end);

                    if (startLineText != null && endLineText != null)
                    {
                        // Columns are one based, hence the -1 to index the line string; a column
                        // past the line end throws IndexOutOfRangeException rather than
                        // CirCorrectException.
                        if (startLineText[start.StartColumn - 1] == '(')
                        {
                            if (endLineText[end.EndColumn - 1] == ')')
                            {
                                // remove the closing paranthesis first
                                // this way the line indices don't get screwed up when deleting
                                var tmp = (IRegionInfo) violationLocation.Clone();

                                // Range covers one character, e.g. column 12 to 13 removes only
                                // the ')' at column 12.
                                tmp.StartColumn = end.EndColumn;
                                tmp.StartLine = violationLocation.EndLine;
                                tmp.EndLine = violationLocation.EndLine;
                                tmp.EndColumn = tmp.StartColumn + 1;

                                // The closing one goes first because on a single line deleting '('
                                // would shift the ')' one column left and the second edit would
                                // hit the wrong character.
                                projectInfo.ReplaceCodeBlock(tmp, string.Empty);

                                // remove the opening paranthesis
                                tmp.StartColumn = start.StartColumn;
                                tmp.StartLine = violationLocation.StartLine;
                                tmp.EndLine = tmp.StartLine;
                                tmp.EndColumn = tmp.StartColumn + 1;

                                projectInfo.ReplaceCodeBlock(tmp, string.Empty);
                                return true;
                            }
                        }
                    }

                    // Reached whenever either line is null or either edge is not a parenthesis, so
                    // the method never returns false once a location exists.
                    throw new CirCorrectException("Internal error - The parenthesis symbols not found.");
                }
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        #endregion
    }
}
