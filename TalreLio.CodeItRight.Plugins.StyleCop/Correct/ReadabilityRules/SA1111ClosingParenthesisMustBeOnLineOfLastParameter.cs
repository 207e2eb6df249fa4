/*
 * Moves a closing parenthesis or bracket that starts its own line up onto the previous line, after
 * the last parameter. Correct reads the violation line, accepts it only when its trimmed text
 * begins with ")" or "]", and gets the preceding text via
 * ElementDeclarationHelper.GetLineBeforeText. It then sets a region from that text's length minus
 * one to the closing symbol on the next line. Replacing the region with empty text removes the
 * line break and the indentation before the symbol. Apart from a missing parent rule, which
 * returns false, every failure throws CirCorrectException.
 */
using System;
using App.Support;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.ReadabilityRules
{
    [Serializable]
    public sealed class SA1111ClosingParenthesisMustBeOnLineOfLastParameter
        : ReadabilityRulesCorrectBase
    {
        #region Options
        private const string option_MoveClosingParenthis = "Move the closing parenthesis or bracket on the same line as the last parameter";
        private const string desc_MoveClosingParenthis = "Move the closing parenthesis or bracket on the same line as the last parameter.";
        #endregion

        #region Correct - Constructors

        public SA1111ClosingParenthesisMustBeOnLineOfLastParameter(
            ViolationRule parentRule)
            : base(parentRule) { }

        #endregion

        #region Correct - Property

        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { option_MoveClosingParenthis }; }
        }

        public override string CorrectDescription
        {
            get { return desc_MoveClosingParenthis; }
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
                    changedRegionInfo.EndColumn++;
                    changedRegionInfo.EndOffset++;
                    string codeLine = projectFileInfo.GetLineText(changedRegionInfo);

                    if (codeLine != null)
                    {
                        if (codeLine.Length > 0)
                        {
                            if (codeLine.Trim().StartsWith(")")
                                || codeLine.Trim().StartsWith("]"))
                            {
                                string preBlock = ElementDeclarationHelper.GetLineBeforeText(projectFileInfo, changedRegionInfo);

                                // Start column taken from the previous text's length minus one,
                                // for example column 29 for a 30-character result.
                                changedRegionInfo.StartColumn = preBlock.Length - 1;
                                // Leading whitespace width plus one is the column of the ")"
                                // itself: four spaces of indentation give column 5, so the symbol
                                // survives the deletion.
                                changedRegionInfo.EndColumn = ElementDeclarationHelper.BeforeLineTextLength(codeLine) + 1;
                                // The region ends on the following line, so the deleted span
                                // includes the line break.
                                changedRegionInfo.EndLine = changedRegionInfo.StartLine + 1;

                                projectFileInfo.ReplaceCodeBlock(changedRegionInfo, String.Empty);

                                return true;
                            }
                            // Thrown when the trimmed line starts with neither ")" nor "]".
                            throw new CirCorrectException("Internal error - The closing parenthesis or bracket symbol not found.");
                        }
                    }
                }
                // Reached with a parent rule whenever no edit happened, including null or empty
                // line text.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // Returned only when ParentRule is null.
            return false;
        }

        #endregion
    }
}
