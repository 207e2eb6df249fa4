/*
 * Removes one space next to an opening square bracket that a rule violation points at. Correct
 * gets the file and region from MapperHelper.ExtractFileAndRegion, widens the region end by one
 * column and reads the source line. It then checks that '[' is at index StartColumn - 1, because
 * columns are 1-based. If a space follows the bracket, that space is removed; otherwise a space
 * before the bracket is removed. Each call makes at most one edit and returns true when it does.
 * It throws CirCorrectException when the file or the bracket cannot be found.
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
    public sealed class SA1010OpeningSquareBracketsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// The bracket must be found at index StartColumn - 1. For example, '[' in column 5 is at
        /// index 4.
        /// </summary>
        private const String SYMBOL = "[";

        private const string FIX_ID_REMOVE_SPACE_AROUND_THE_OPENING_SQUARE_BRACKET =
            "Remove space around the opening square bracket";

        private const string REMOVE_SPACE_AROUND_THE_OPENING_SQUARE_BRACKET =
            "Remove a space around the opening square bracket.";

        #endregion

        #region Public Constructors

        public SA1010OpeningSquareBracketsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A new one-element array is built on every read, so callers never share or change one
        /// instance.
        /// </summary>
        public override String[] AutoCorrectionOptions
        {
            get
            {
                return new[]
                {
                    FIX_ID_REMOVE_SPACE_AROUND_THE_OPENING_SQUARE_BRACKET
                };
            }
        }

        public override String CorrectDescription
        {
            get
            {
                return REMOVE_SPACE_AROUND_THE_OPENING_SQUARE_BRACKET;
            }
        }

        #endregion

        #region Public Methods

        public override Boolean Correct(Int32 correctionOptionIndex)
        {
            // With no parent rule there is no location to read, so nothing is edited.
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
                // The widening applies to the object returned by Clone, not to regionInfo, so
                // endColumn below equals the reported EndColumn + 1.
                IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                region.EndColumn += offsetIndex;
                region.EndOffset += offsetIndex;
                String sourceLine = projectFile.GetLineText(region);
                Int32 startColumn = region.StartColumn;
                Int32 endColumn = region.EndColumn;
                // The length test uses endColumn - 1, which is the reported EndColumn, so the line
                // must reach at least the reported end of the region.
                if (sourceLine != null && sourceLine.Length >= endColumn - offsetIndex
                    && sourceLine.Substring(startColumn - offsetIndex, 1).Equals(SYMBOL))
                {
                    // For a one-character region, index startColumn is the character right after
                    // the bracket. The space after is checked first, so when both sides have a
                    // space, only the one after is removed in this call.
                    if (sourceLine.Substring(startColumn, 1).Equals(" "))
                    {
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, sourceLine, region);
                        return true;
                    }

                    // The character before '[' is at index startColumn - 2. For '[' in column 2,
                    // this is index 0.
                    if (startColumn > offsetIndex
                        && sourceLine.Substring(startColumn - offsetIndex - 1, 1).Equals(" "))
                    {
                        // This branch runs only when startColumn exceeds 1, which keeps the index
                        // read above at 0 or more. A bracket in column 1 has nothing before it.
                        ElementDeclarationHelper.RemoveSpaceBefore(projectFile, sourceLine, region);
                        return true;
                    }
                }
                else
                {
                    // Reached when the line is null, is too short, or has another character at the
                    // bracket's index, so the reported location does not match the text.
                    throw new CirCorrectException("Internal error - The opening square bracket symbol not found.");
                }
            }
            else
            {
                // Without a project file, no line can be read or edited.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // Neither neighbour of the bracket is a space, so the line is left as it is.
            return false;
        }

        #endregion
    }
}
