/*
 * Fixes spacing around a closing square bracket at a reported location, making at most one edit
 * per call. Correct finds the file and region through MapperHelper.ExtractFileAndRegion, widens
 * the region end by one column, and checks that ']' is at index StartColumn - 1 of the line. It
 * removes a space right after the bracket if there is one. Otherwise it adds a space when the
 * following character is not in symbols. Otherwise it calls RemoveSpaceAfter when a space and ']',
 * '(', ',' or ';' start at index endColumn. It returns true after an edit and false when
 * ParentRule is null or no case applies.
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
    public sealed class SA1011ClosingSquareBracketsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// These characters may follow ']' directly. For "a[0](x)", ']' is in column 4 and index 4
        /// holds '(', so no space is added and the call returns false.
        /// </summary>
        private static readonly String[] symbols = new[]
            { "(", ")", ",", ";" };

		/// <summary>
		/// The bracket must be found at index StartColumn - 1 of the line.
		/// </summary>
		private const string SYMBOL = "]";

        private const string FIX_ID_ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_SQUARE_BRACKET =
            "Add/Remove space around the closing square bracket";

        private const string ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_SQUARE_BRACKET =
            "Add or Remove a space around the closing square bracket.";

        #endregion

        #region Public Constructors

        public SA1011ClosingSquareBracketsMustBeSpacedCorrectly(ViolationRule parentRule)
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
                    FIX_ID_ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_SQUARE_BRACKET
                };
            }
        }

        public override String CorrectDescription
        {
            get
            {
                return ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_SQUARE_BRACKET;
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
                // Only the object returned by Clone is widened. endColumn becomes the reported
                // EndColumn + 1, and every later index is based on it.
                IRegionInfo region = (IRegionInfo)regionInfo.Clone();
                region.EndColumn += offsetIndex;
                region.EndOffset += offsetIndex;
                String sourceLine = projectFile.GetLineText(region);
                Int32 startColumn = region.StartColumn;
                Int32 endColumn = region.EndColumn;
                // The length test is against the reported EndColumn, and the bracket test reads
                // index startColumn - 1.
                if (sourceLine != null && sourceLine.Length >= endColumn - offsetIndex
                    && sourceLine.Substring(startColumn - offsetIndex, 1).Equals(SYMBOL))
                {
                    // This check comes first. For "a[0] ;", index 4 holds the space after ']' in
                    // column 4, so this case applies and the later steps are skipped.
                    if (sourceLine.Substring(startColumn, 1).Equals(" "))
                    {
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, sourceLine, region);
                        return true;
                    }

                    // A space is added only when the line goes on past endColumn, the character
                    // there is not already a space, and the character at index endColumn - 1 is
                    // not in symbols.
                    if (!ElementDeclarationHelper.IsEndOfLine(sourceLine, endColumn)
                        && !sourceLine.Substring(endColumn, 1).Equals(" ")
                        && Array.IndexOf(symbols, sourceLine.Substring(endColumn - offsetIndex, 1)) < 0)
                    {
                        ElementDeclarationHelper.AddSpaceAfter(projectFile, region);
                        return true;
                    }

                    // Each comparison reads two characters starting at index endColumn, so the
                    // line must have at least endColumn + 2 characters for these reads to succeed.
                    if (sourceLine.Substring(endColumn, 1 + offsetIndex).Equals(" ]") ||
                        sourceLine.Substring(endColumn, 1 + offsetIndex).Equals(" (") ||
                        sourceLine.Substring(endColumn, 1 + offsetIndex).Equals(" ,") ||
                        sourceLine.Substring(endColumn, 1 + offsetIndex).Equals(" ;"))
                    {
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, sourceLine, region);
                        return true;
                    }
                }
                else
                {
                    // The text at the reported location does not start with ']', so the region and
                    // the line disagree.
                    throw new CirCorrectException("Internal error - The closing square bracket symbol not found.");
                }
            }
            else
            {
                // Without a project file, no line can be read.
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            // None of the three cases matched, so the line is not changed.
            return false;
        }

        #endregion
    }
}
