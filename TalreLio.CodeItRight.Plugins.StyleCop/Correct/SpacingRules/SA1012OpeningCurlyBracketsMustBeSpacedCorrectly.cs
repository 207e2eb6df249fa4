/*
 * Adds a space next to an opening curly bracket at a reported location. Correct finds the file and
 * region through MapperHelper.ExtractFileAndRegion, widens the region end by one column, and
 * confirms that '{' is at index StartColumn - 1 of the line. It then checks two positions: index
 * StartColumn and, if that is a space, index endColumn. The first of these that is not a space
 * leads to AddSpaceAfter with the same widened region. It returns false when ParentRule is null or
 * both positions are spaces, and throws CirCorrectException when the file or the bracket cannot be
 * found.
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
    public sealed class SA1012OpeningCurlyBracketsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// Compared with index StartColumn - 1, which is the bracket's own position under 1-based
        /// columns.
        /// </summary>
        private const String SYMBOL = "{";

        private const string FIX_ID_ADD_SPACE_AROUND_THE_OPENING_CURLY_BRACKET =
            "Add space around the opening curly bracket";

        private const string ADD_SPACE_AROUND_THE_OPENING_CURLY_BRACKET =
            "Add a space around the opening curly bracket.";

        #endregion

        #region Public Constructors

        public SA1012OpeningCurlyBracketsMustBeSpacedCorrectly(ViolationRule parentRule)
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
                    FIX_ID_ADD_SPACE_AROUND_THE_OPENING_CURLY_BRACKET
                };
            }
        }

        public override String CorrectDescription
        {
            get
            {
                return ADD_SPACE_AROUND_THE_OPENING_CURLY_BRACKET;
            }
        }

        #endregion

        #region Public Methods

        public override Boolean Correct(Int32 correctionOptionIndex)
        {
            // With no parent rule there is nothing to locate, so the method returns false without
            // editing.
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
                // Only the object returned by Clone is widened, so endColumn equals the reported
                // EndColumn + 1.
                IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                region.EndColumn += offsetIndex;
                region.EndOffset += offsetIndex;
                String sourceLine = projectFile.GetLineText(region);
                Int32 startColumn = region.StartColumn;
                Int32 endColumn = region.EndColumn;
                // The line must reach the reported EndColumn, and '{' must be at index startColumn
                // - 1. Otherwise an exception is thrown below.
                if (sourceLine != null && sourceLine.Length >= endColumn - offsetIndex
                    && sourceLine.Substring(startColumn - offsetIndex, 1).Equals(SYMBOL))
                {
                    // The character at startColumn is checked first. When it is not a space, one
                    // is added after the bracket and the later check is skipped.
                    if (!sourceLine.Substring(startColumn, 1).Equals(" "))
                    {
                        ElementDeclarationHelper.AddSpaceAfter(projectFile, region);
                        return true;
                    }

                    // This step is reached only when index startColumn holds a space. For a
                    // one-character region in column 3 it reads index 4, the second character
                    // after '{'.
                    if (!sourceLine.Substring(endColumn, 1).Equals(" "))
                    {
                        ElementDeclarationHelper.AddSpaceAfter(projectFile, region);
                        return true;
                    }
                }
                else
                {
                    // The reported region does not start with '{' in the current line text.
                    throw new CirCorrectException("Internal error - The opening curly bracket symbol not found.");
                }
            }
            else
            {
                // Without a project file, no line can be read or edited.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // Both positions checked are spaces. For "{  x", '{' is in column 1 and indexes 1 and
            // 2 are spaces, so no edit is made.
            return false;
        }

        #endregion
    }
}
