/*
 * Removes a space right before a closing attribute bracket at a reported location. Correct gets
 * the file and region through MapperHelper.ExtractFileAndRegion, widens the region end by one
 * column, reads the line, and confirms that ']' is at index StartColumn - 1. If the bracket is
 * past column 1 and the character before it is a space, it calls RemoveSpaceBefore and returns
 * true. A null ParentRule returns false, and a missing file or bracket throws CirCorrectException.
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
    public sealed class SA1017ClosingAttributeBracketsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Private Constants

		/// <summary>
		/// The bracket must be found at index StartColumn - 1 of the line.
		/// </summary>
		private const string SYMBOL = "]";

        private const string FIX_ID_REMOVE_SPACE_BEFORE_THE_CLOSING_ATTRIBUTE_BRACKET =
            "Remove space before the closing attribute bracket";

        private const string REMOVE_SPACE_BEFORE_THE_CLOSING_ATTRIBUTE_BRACKET =
            "Remove a space before the closing attribute bracket.";

        #endregion

        #region Public Constructors

        public SA1017ClosingAttributeBracketsMustBeSpacedCorrectly(ViolationRule parentRule)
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
                    FIX_ID_REMOVE_SPACE_BEFORE_THE_CLOSING_ATTRIBUTE_BRACKET
                };
            }
        }

        public override String CorrectDescription
        {
            get
            {
                return REMOVE_SPACE_BEFORE_THE_CLOSING_ATTRIBUTE_BRACKET;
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
                // Only the object returned by Clone is widened, so the region passed to
                // RemoveSpaceBefore ends one column past the reported end.
                IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                region.EndColumn += offsetIndex;
                region.EndOffset += offsetIndex;
                String sourceLine = projectFile.GetLineText(region);
                Int32 startColumn = region.StartColumn;
                Int32 endColumn = region.EndColumn;
                // The line must reach the reported EndColumn, and ']' must be at index startColumn
                // - 1.
                if (sourceLine != null && sourceLine.Length >= endColumn - offsetIndex
                    && sourceLine.Substring(startColumn - offsetIndex, 1).Equals(SYMBOL))
                {
                    // Index startColumn - 2 is the character right before the bracket, such as
                    // index 10 for a bracket in column 12.
                    if (startColumn > offsetIndex
                        && sourceLine.Substring(startColumn - offsetIndex - 1, 1).Equals(" "))
                    {
                        // This branch runs only when startColumn exceeds 1. A bracket in column 1
                        // has no character before it, and index -1 would make Substring throw.
                        ElementDeclarationHelper.RemoveSpaceBefore(projectFile, sourceLine, region);
                        return true;
                    }
                }
                else
                {
                    // The line text at the reported location does not hold ']'.
                    throw new CirCorrectException(
                        "Internal error - The closing attribute bracket symbol not found.");
                }
            }
            else
            {
                // Without a project file, nothing can be read or corrected.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // The character before the bracket is not a space, so no edit is made.
            return false;
        }

        #endregion
    }
}
