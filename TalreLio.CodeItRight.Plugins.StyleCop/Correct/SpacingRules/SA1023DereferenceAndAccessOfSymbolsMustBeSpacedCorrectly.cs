/*
 * Fixes spacing around a lone star symbol reported under rule SA1023 by editing the source line
 * through ElementDeclarationHelper. Correct gets the file and region from ParentRule through
 * MapperHelper, widens a copy of the region by one column, reads the line and checks that the
 * selected text is exactly "*". IsDereferenceSymbol then picks one of two rule sets: a star in a
 * pointer statement should have a space after it and none before, and any other star should have a
 * space before it and none after. Each call makes at most one edit and returns true after it, so a
 * star with two spacing faults needs two calls.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
    using App.Support;

    using TalreLio.CodeObjectModel.Reflection;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// Defines a rule violation correction for StyleCop rule SA1023.
    /// </summary>
    [Serializable]
    public sealed class SA1023DereferenceAndAccessOfSymbolsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Public Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SA1023DereferenceAndAccessOfSymbolsMustBeSpacedCorrectly" /> class.
        /// </summary>
        /// <param name="parentRule">
        /// The parent rule.
        /// </param>
        public SA1023DereferenceAndAccessOfSymbolsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// The star symbol for csharp.
        /// </summary>
        const string StrStar = "*";

        /// <summary>
        /// The following parenthesis symbol for csharp.
        /// </summary>
        static readonly string[] MatchingParenthesisCharacters = new[] { @"[", @"(", @")" };

        /// <summary>
        /// Dereference symbol correction option for StyleCop.
        /// </summary>
        private const string StrCorrectionOption = "Add/remove space around the dereference or address-of symbol";

        /// <summary>
        /// Dereference symbol correction description for StyleCop.
        /// </summary>
        private const string StrCorrectionDescription = "Add or remove a space around the dereference or address-of symbol.";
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
                // A fresh one-element array is built on each read, so Correct's
                // correctionOptionIndex can only sensibly be 0, though Correct never reads it.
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
        /// Corrects a parse tree using rule SA1023.
        /// </summary>
        /// <param name="correctionOptionIndex">The index of the selected correction option.</param>
        public override bool Correct(int correctionOptionIndex)
        {
            // Without a parent rule there is nothing to locate, so the method returns false rather
            // than throwing.
            if (ParentRule != null)
            {
                IProjectFileInfo projectFile;
                IRegionInfo regionInfo;
                MapperHelper.ExtractFileAndRegion(ParentRule, out projectFile, out regionInfo);
                if (projectFile != null)
                {
                    // The edits work on a clone, so the rule's own region keeps its original
                    // columns.
                    IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                    // The original region appears to end on the star's own column, so after this
                    // step endIndex is startIndex + 1. For a star in column 5 (1-based),
                    // startIndex is 5, endIndex is 6, the star is lineText[4], the character after
                    // it is lineText[5] and the one before it is lineText[3].
                    region.EndColumn += 1;
                    region.EndOffset += 1;
                    var lineText = projectFile.GetLineText(region);
                    var startIndex = region.StartColumn;
                    var endIndex = region.EndColumn;
                    if (lineText != null)
                    {
                        // A line of at least endIndex - 1 characters (5 in the example) is exactly
                        // what the one-character Substring at startIndex - 1 needs to stay in
                        // range.
                        if (lineText.Length >= endIndex - 1)
                        {
                            // Is the text selection correct (cannot always remove newlines so check)?
                            if (lineText.Substring(startIndex - 1, endIndex - startIndex).Equals(StrStar))
                            {
                                // A star in a pointer statement follows the pointer rules below;
                                // any other star, such as a multiplication, falls to the else
                                // branch.
                                if (this.IsDereferenceSymbol())
                                {
                                    if (!ElementDeclarationHelper.IsFollowedBy(lineText, endIndex, new[] { @" " }))
                                    {
                                        // With no space after the star, a bracket or parenthesis
                                        // directly after it blocks the added space; any other
                                        // character gets one.
                                        if (Array.IndexOf(MatchingParenthesisCharacters, lineText.Substring(endIndex - 1, 1)) < 0)
                                        {
                                            ElementDeclarationHelper.AddSpaceAfter(projectFile, region);
                                            return true;
                                        }
                                    }

                                    if (ElementDeclarationHelper.IsFollowedBy(lineText, endIndex, new[] { @" " }))
                                    {
                                        // A space is removed only when the character after it,
                                        // lineText[endIndex], is a bracket or parenthesis.
                                        if (Array.IndexOf(MatchingParenthesisCharacters, lineText.Substring(endIndex, 1)) >= 0)
                                        {
                                            ElementDeclarationHelper.RemoveSpaceAfter(projectFile, lineText, region);
                                            return true;
                                        }
                                    }

                                    // A space before the star is removed only after both checks on
                                    // the right side have found nothing to change.
                                    if (ElementDeclarationHelper.IsPrecededBy(lineText, startIndex, new[] { @" " }))
                                    {
                                        ElementDeclarationHelper.RemoveSpaceBefore(projectFile, lineText, region);
                                        return true;
                                    }

                                    // Reaching here means the spacing already matches, so nothing
                                    // was edited.
                                    return false;
                                }
                                else
                                {
                                    if (!ElementDeclarationHelper.IsPrecededBy(lineText, startIndex, new[] { @" " }))
                                    {
                                        // lineText[startIndex - 2] is the character just before
                                        // the star, so "x*y" becomes "x *y" unless that character
                                        // is a bracket or parenthesis.
                                        if (Array.IndexOf(MatchingParenthesisCharacters, lineText.Substring(startIndex - 2, 1)) < 0)
                                        {
                                            ElementDeclarationHelper.AddSpaceBefore(projectFile, region);
                                            return true;
                                        }
                                    }

                                    if (ElementDeclarationHelper.IsPrecededBy(lineText, startIndex, new[] { @" " }))
                                    {
                                        // A space before the star stays unless the character
                                        // before it is one of the listed characters, in which case
                                        // the space is removed.
                                        if (Array.IndexOf(MatchingParenthesisCharacters, lineText.Substring(startIndex - 2, 1)) >= 0)
                                        {
                                            ElementDeclarationHelper.RemoveSpaceBefore(projectFile, lineText, region);
                                            return true;
                                        }
                                    }

                                    // In this branch any space after the star is removed.
                                    if (ElementDeclarationHelper.IsFollowedBy(lineText, endIndex, new[] { @" " }))
                                    {
                                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, lineText, region);
                                        return true;
                                    }

                                    return false;
                                }
                            }
                        }
                    }

                    // This is reached when the line is missing, too short, or the selected text is
                    // not "*", meaning the region does not point at the star.
                    throw new CirCorrectException("Internal error - The dereference or address-of symbol not found.");
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Checks if the star symbol is a dereference symbol.
        /// </summary>
        /// <returns>True if it is a dereference star.</returns>
        private bool IsDereferenceSymbol()
        {
            // Only a statement element can count as a dereference; an element of any other kind,
            // or a null one, gives false.
            IStatementInfo statementInfo = ParentRule.Element as IStatementInfo;
            if (statementInfo != null)
            {
                if (statementInfo.StatementType == StatementType.Pointer)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
