/*
 * Removes a space right after an opening attribute bracket at a reported location. Correct gets
 * the file and region through MapperHelper.ExtractFileAndRegion, widens the region end by one
 * column, and reads the source line. It confirms that '[' is at index StartColumn - 1 and checks a
 * single position, index endColumn - 1. When that position is a space, it calls RemoveSpaceAfter
 * and returns true. Otherwise it returns false. A missing file or bracket raises
 * CirCorrectException, and a null ParentRule returns false.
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
    public sealed class SA1016OpeningAttributeBracketsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Compared with index StartColumn - 1, the bracket's own position under 1-based columns.
        /// </summary>
        private const string SYMBOL = "[";

        private const string FIX_ID_REMOVE_SPACE_AFTER_THE_OPENING_ATTRIBUTE_BRACKET =
            "Remove space after the opening attribute bracket";

        private const string REMOVE_SPACE_AFTER_THE_OPENING_ATTRIBUTE_BRACKET =
            "Remove a space after the opening attribute bracket.";

        #endregion

        #region Public Constructors

        public SA1016OpeningAttributeBracketsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A new one-element array is returned on every read.
        /// </summary>
        public override String[] AutoCorrectionOptions
        {
            get
            {
                return new[]
                {
                    FIX_ID_REMOVE_SPACE_AFTER_THE_OPENING_ATTRIBUTE_BRACKET
                };
            }
        }

        public override String CorrectDescription
        {
            get
            {
                return REMOVE_SPACE_AFTER_THE_OPENING_ATTRIBUTE_BRACKET;
            }
        }

        #endregion

        #region Public Methods

        public override Boolean Correct(Int32 correctionOptionIndex)
        {
            // With no parent rule there is nothing to locate, so no edit is made.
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
                // Only the object returned by Clone is widened. The reads below use this widened
                // end.
                IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                region.EndColumn += offsetIndex;
                region.EndOffset += offsetIndex;
                String sourceLine = projectFile.GetLineText(region);
                Int32 startColumn = region.StartColumn;
                Int32 endColumn = region.EndColumn;
                // The line must reach the reported EndColumn, and '[' must be at index startColumn
                // - 1.
                if (sourceLine != null && sourceLine.Length >= endColumn - offsetIndex
                    && sourceLine.Substring(startColumn - offsetIndex, 1).Equals(SYMBOL))
                {
                    // endColumn is the widened end, that is the original EndColumn + 1. For a
                    // one-character region at column 3, this reads index 3.
                    if (sourceLine.Substring(endColumn - offsetIndex, 1).Equals(" "))
                    {
                        // For "[ Serializable]", '[' is in column 1, endColumn is 2, and index 1
                        // is a space, so that space is removed.
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, sourceLine, region);
                        return true;
                    }
                }
                else
                {
                    // The reported region does not start with '[' in the current line text.
                    throw new CirCorrectException(
                        "Internal error - The opening attribute bracket symbol not found.");
                }
            }
            else
            {
                // Without a project file, no line can be read or edited.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // The character after the bracket is not a space, so the line stays as it is.
            return false;
        }

        #endregion
    }
}
