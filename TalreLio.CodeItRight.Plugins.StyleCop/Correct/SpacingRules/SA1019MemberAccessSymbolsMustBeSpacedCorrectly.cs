namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
    using App.Support;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// Defines a rule violation correction for StyleCop rule SA1019.
    /// </summary>
    [Serializable]
    public sealed class SA1019MemberAccessSymbolsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Public Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SA1019MemberAccessSymbolsMustBeSpacedCorrectly" /> class.
        /// </summary>
        /// <param name="parentRule">
        /// The parent rule.
        /// </param>
        public SA1019MemberAccessSymbolsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// The member access symbol for csharp.
        /// </summary>
        const string StrDot = @".";

        /// <summary>
        /// Member access symbol correction option for StyleCop.
        /// </summary>
        private const string StrCorrectionOption = "Remove space around the member access symbol";

        /// <summary>
        /// Member access symbol correction description for StyleCop.
        /// </summary>
        private const string StrCorrectionDescription = "Remove a space around the member access symbol.";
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
        /// Corrects a parse tree using rule SA1019.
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
                    // The region is cloned and widened; for the single-character dot, EndColumn
                    // becomes the column just after it.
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
                            // Is the text selection correct (cannot always remove newlines so check)?
                            if (lineText.Substring(startIndex - 1, 1).Equals(StrDot))
                            {
                                // The space before is removed first; the space after waits for a
                                // later call, so each call makes one edit.
                                if (ElementDeclarationHelper.IsPrecededBy(lineText, startIndex, new[] { @" " }))
                                {
                                    ElementDeclarationHelper.RemoveSpaceBefore(projectFile, lineText, region);
                                    return true;
                                }

                                if (ElementDeclarationHelper.IsFollowedBy(lineText, endIndex, new[] { @" " }))
                                {
                                    ElementDeclarationHelper.RemoveSpaceAfter(projectFile, lineText, region);
                                    return true;
                                }

                                // False means the dot has no adjacent space to remove.
                                return false;
                            }
                        }
                    }

                    // Reached when the line is missing, too short or does not hold a dot at the
                    // start column.
                    throw new CirCorrectException("Internal error - The member access symbol not found.");
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }
        #endregion
    }
}
