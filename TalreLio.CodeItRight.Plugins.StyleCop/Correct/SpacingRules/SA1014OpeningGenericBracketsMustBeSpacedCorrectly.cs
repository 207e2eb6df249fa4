/*
 * Removes a space next to an opening generic bracket at a reported location. Correct finds the
 * file and region through MapperHelper.ExtractFileAndRegion, widens the region end by one column,
 * and confirms that '<' is at index StartColumn - 1 of the line. It checks index StartColumn and
 * then index endColumn. If either holds a space, it calls RemoveSpaceAfter with the widened region
 * and returns true. It returns false when ParentRule is null or neither index is a space, and
 * throws CirCorrectException when the file or the bracket cannot be found.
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
    public sealed class SA1014OpeningGenericBracketsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Compared with index StartColumn - 1 of the line, because columns are 1-based.
        /// </summary>
        private const String SYMBOL = "<";

        private const string FIX_ID_REMOVE_SPACE_AROUND_THE_OPENING_GENERIC_BRACKET =
            "Remove space around the opening generic bracket";

        private const string REMOVE_SPACE_AROUND_THE_OPENING_GENERIC_BRACKET =
            "Remove a space around the opening generic bracket.";

        #endregion

        #region Public Constructors

        public SA1014OpeningGenericBracketsMustBeSpacedCorrectly(ViolationRule parentRule)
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
                    FIX_ID_REMOVE_SPACE_AROUND_THE_OPENING_GENERIC_BRACKET
                };
            }
        }

        public override String CorrectDescription
        {
            get
            {
                return REMOVE_SPACE_AROUND_THE_OPENING_GENERIC_BRACKET;
            }
        }

        #endregion

        #region Public Methods

        public override Boolean Correct(Int32 correctionOptionIndex)
        {
            // With no parent rule there is no location to correct, so false is returned.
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
                // The line must reach the reported EndColumn, and '<' must be at index startColumn
                // - 1.
                if (sourceLine != null && sourceLine.Length >= endColumn - offsetIndex
                    && sourceLine.Substring(startColumn - offsetIndex, 1).Equals(SYMBOL))
                {
                    if (sourceLine.Substring(startColumn, 1).Equals(" "))
                    {
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, sourceLine, region);
                        return true;
                    }

                    // This step is reached when index startColumn is not a space. Both branches
                    // call RemoveSpaceAfter with the same region.
                    if (sourceLine.Substring(endColumn, 1).Equals(" "))
                    {
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, sourceLine, region);
                        return true;
                    }
                }
                else
                {
                    // The reported region does not start with '<' in the current line text.
                    throw new CirCorrectException("Internal error - The opening generic bracket symbol not found.");
                }
            }
            else
            {
                // Without a project file, no line can be read.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // For "List<int>", '<' is in column 5, and indexes 5 and 6 hold 'i' and 'n', so no
            // space is removed.
            return false;
        }

        #endregion
    }
}
