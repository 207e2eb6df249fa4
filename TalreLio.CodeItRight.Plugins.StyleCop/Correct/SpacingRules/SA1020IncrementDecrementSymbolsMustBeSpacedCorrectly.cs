namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
    using App.Support;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// Defines a rule violation correction for StyleCop rule SA1020.
    /// </summary>
    [Serializable]
    public sealed class SA1020IncrementDecrementSymbolsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Public Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SA1020IncrementDecrementSymbolsMustBeSpacedCorrectly" /> class.
        /// </summary>
        /// <param name="parentRule">
        /// The parent rule.
        /// </param>
        public SA1020IncrementDecrementSymbolsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// The indcrement symbol for csharp.
        /// </summary>
        const string StrIncrement = @"++";

        /// <summary>
        /// The decrement symbol for csharp.
        /// </summary>
        const string StrDecrement = @"--";

        /// <summary>
        /// Increment/decrement symbol correction option for StyleCop.
        /// </summary>
        private const string StrCorrectionOption = "Remove space between the increment or decrement symbol and the item that is being incremented or decremented";

        /// <summary>
        /// Increment/decrement symbol correction description for StyleCop.
        /// </summary>
        private const string StrCorrectionDescription = "Remove a space between the increment or decrement symbol and the item that is being incremented or decremented.";

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the number of auto correction options.
        /// </summary>
        /// <returns>
        /// Returns the available auto correction options.
        /// </returns>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new[] { StrCorrectionOption };
            }
        }

        /// <summary>
        /// Gets the description of the rule violation correction.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                return StrCorrectionDescription;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Corrects a parse tree using rule SA1020.
        /// </summary>
        /// <param name="correctionOptionIndex">The index of the selected correction option.</param>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo projectFile;
                IRegionInfo regionInfo;
                MapperHelper.ExtractFileAndRegion(ParentRule, out projectFile, out regionInfo);
                if (projectFile != null)
                {
                    // The region is cloned and widened by one so EndColumn points just past the
                    // two-character symbol.
                    IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                    region.EndColumn += 1;
                    region.EndOffset += 1;
                    var lineText = projectFile.GetLineText(region);
                    var startIndex = region.StartColumn;
                    var endIndex = region.EndColumn;
                    if (lineText != null)
                    {
                        if (lineText.Length >= endIndex - 1)
                        {
                            // For "++" at columns 8 and 9, EndColumn becomes 10 and the substring
                            // is (7, 2).
                            string tmpString = lineText.Substring(startIndex - 1, endIndex - startIndex);
                            // Is the text selection correct (cannot always remove newlines so check)?
                            if (tmpString.Equals(StrIncrement) || tmpString.Equals(StrDecrement))
                            {
                                // lineText[startIndex - 3] is the character before the space; the
                                // space before is removed only when it is preceded by a
                                // non-whitespace operand, so indentation is left alone.
                                if (ElementDeclarationHelper.IsPrecededBy(lineText, startIndex, new[] { @" " }) && startIndex - 3 >= 0)
                                {
                                    if (!char.IsWhiteSpace(lineText[startIndex - 3]))
                                    {
                                        ElementDeclarationHelper.RemoveSpaceBefore(projectFile, lineText, region);
                                        return true;
                                    }
                                }

                                // The space after is removed only when a non-whitespace character
                                // follows it at lineText[endIndex]; the length check keeps that
                                // index in range.
                                if (ElementDeclarationHelper.IsFollowedBy(lineText, endIndex, new[] { @" " }) && endIndex < lineText.Length && !char.IsWhiteSpace(lineText[endIndex]))
                                {
                                    ElementDeclarationHelper.RemoveSpaceAfter(projectFile, lineText, region);
                                    return true;
                                }
                            }

                            // Unlike the other corrections, a mismatched selection here returns
                            // false instead of throwing.
                            return false;
                        }
                    }

                    // Reached only when the line is missing or shorter than the selection.
                    throw new CirCorrectException("Internal error - The increment or decrement symbol not found.");
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }
        #endregion
    }
}
