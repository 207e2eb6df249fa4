/*
 * Fixes spacing around a closing curly bracket at a reported location, making at most one edit per
 * call. Correct finds the file and region through MapperHelper.ExtractFileAndRegion, widens the
 * region end by one column, and confirms that '}' is at index StartColumn - 1. If the next
 * character is not a space, it adds one. If it is a space, it removes a space that is followed by
 * ')', ',' or ';' at index endColumn. Otherwise it adds a space when the line goes on with a
 * non-space at index endColumn. It returns false when ParentRule is null or nothing applies, and
 * throws CirCorrectException for a missing file or bracket.
 */
#region Using Directives

using System;
using App.Support;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

#endregion

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    [Serializable]
    public sealed class SA1013ClosingCurlyBracketsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// The bracket must be at index StartColumn - 1, the 0-based position of the 1-based start
        /// column.
        /// </summary>
        private const String SYMBOL = "}";

        private const string FIX_ID_ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_CURLY_BRACKET =
            "Add/Remove space around the closing curly bracket";

        private const string ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_CURLY_BRACKET =
            "Add or Remove a space around the closing curly bracket.";

        #endregion

        #region Public Constructors

        public SA1013ClosingCurlyBracketsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A new one-element array is built on every read.
        /// </summary>
        public override String[] AutoCorrectionOptions
        {
            get
            {
                return new[]
                {
                    FIX_ID_ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_CURLY_BRACKET
                };
            }
        }

        public override String CorrectDescription
        {
            get
            {
                return ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_CURLY_BRACKET;
            }
        }

        #endregion

        #region Public Methods

        public override Boolean Correct(Int32 correctionOptionIndex)
        {
            // With no parent rule there is no location to read, so false is returned.
            if (ParentRule == null)
            {
                return false;
            }
            IProjectFileInfo projectFile;
            IRegionInfo regionInfo;
            MapperHelper.ExtractFileAndRegion(ParentRule, out projectFile, out regionInfo);
            const Int32 offsetIndex = 1;
            if (projectFile != null)
            {
                // Only the object returned by Clone is widened, so endColumn is the reported
                // EndColumn + 1.
                IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                region.EndColumn += offsetIndex;
                region.EndOffset += offsetIndex;
                String sourceLine = projectFile.GetLineText(region);
                Int32 startColumn = region.StartColumn;
                Int32 endColumn = region.EndColumn;
                // The line must reach the reported EndColumn, and '}' must be at index startColumn
                // - 1.
                if (sourceLine != null && sourceLine.Length >= endColumn - offsetIndex
                    && sourceLine.Substring(startColumn - offsetIndex, 1).Equals(SYMBOL))
                {
                    // When the character at startColumn is not a space, one is added after the
                    // bracket.
                    if (!sourceLine.Substring(startColumn, 1).Equals(" "))
                    {
                        ElementDeclarationHelper.AddSpaceAfter(projectFile, region);
                        return true;
                    }

                    // This step is reached only when index startColumn is a space. For "}  )", '}'
                    // is in column 1, and the two characters from index 2 are " )", so
                    // RemoveSpaceAfter is called.
                    if (sourceLine.Substring(endColumn, 1).Equals(" ") &&
                        (sourceLine.Substring(endColumn, 1 + offsetIndex).Equals(" )") ||
                         sourceLine.Substring(endColumn, 1 + offsetIndex).Equals(" ,") ||
                         sourceLine.Substring(endColumn, 1 + offsetIndex).Equals(" ;")))
                    {
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, sourceLine, region);
                        return true;
                    }

                    // This comes after the removal step, so a space before ')', ',' or ';' is
                    // removed instead of another space being added.
                    if (!ElementDeclarationHelper.IsEndOfLine(sourceLine, endColumn)
                        && !sourceLine.Substring(endColumn, 1).Equals(" "))
                    {
                        ElementDeclarationHelper.AddSpaceAfter(projectFile, region);
                        return true;
                    }
                }
                else
                {
                    // The line text at the reported location does not hold '}'.
                    throw new CirCorrectException("Internal error - The closing curly bracket symbol not found.");
                }
            }
            else
            {
                // Without a project file, nothing can be read or corrected.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // No case matched, so the line is not changed.
            return false;
        }

        #endregion
    }
}
