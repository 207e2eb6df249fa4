namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
    using App.Support;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// Defines a rule violation correction for StyleCop rule SA1026.
    /// </summary>
    [Serializable]
    public sealed class SA1026CodeMustNotContainSpaceAfterNewKeywordInImplicitlyTypedArrayAllocation :
        SpacingRulesCorrectBase
    {
        #region Public Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SA1026CodeMustNotContainSpaceAfterNewKeywordInImplicitlyTypedArrayAllocation" /> class.
        /// </summary>
        /// <param name="parentRule">
        /// The parent rule.
        /// </param>
        public SA1026CodeMustNotContainSpaceAfterNewKeywordInImplicitlyTypedArrayAllocation(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// The new keyword for csharp.
        /// </summary>
        const string StrNew = "new";

        /// <summary>
        /// Array allocation correction option for StyleCop.
        /// </summary>
        private const string StrCorrectionOption = "Remove any whitespace between the new keyword and the opening array bracket";

        /// <summary>
        /// Array allocation correction description for StyleCop.
        /// </summary>
        private const string StrCorrectionDescription = "Remove any whitespace between the new keyword and the opening array bracket.";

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
        /// Corrects a parse tree using rule SA1026.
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
                    // The clone is widened by one so the shared region stays unchanged; after the
                    // widening EndColumn is one past the last column of the symbol.
                    IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                    region.EndColumn += 1;
                    region.EndOffset += 1;
                    var lineText = projectFile.GetLineText(region);
                    // Columns are 1-based, so column c is lineText[c - 1]; for "new" at columns 5
                    // to 7, EndColumn becomes 8 and the substring is (4, 3).
                    var startIndex = region.StartColumn;
                    var endIndex = region.EndColumn;
                    if (lineText != null)
                    {
                        // Guards the substring below from running past the end of the line; the
                        // widened end minus one is the last column the symbol may occupy.
                        if (lineText.Length >= endIndex - 1)
                        {
                            // Is the text selection correct (cannot always remove newlines so check)?
                            if (lineText.Substring(startIndex - 1, endIndex - startIndex).Equals(StrNew))
                            {
                                // Only the character after the keyword is removed, so one pass
                                // deletes one whitespace character; several spaces need repeated
                                // corrections.
                                ElementDeclarationHelper.RemoveSpaceAfter(projectFile, lineText, region);
                                return true;
                            }
                        }
                    }

                    // Reached when the line is missing, too short, or the selected text is not the
                    // keyword, which happens when the location spans lines.
                    throw new CirCorrectException("Internal error - The new keyword symbol not found.");
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // A null parent rule means nothing to correct, reported as false rather than as an
            // error.
            return false;
        }
        #endregion
    }
}
