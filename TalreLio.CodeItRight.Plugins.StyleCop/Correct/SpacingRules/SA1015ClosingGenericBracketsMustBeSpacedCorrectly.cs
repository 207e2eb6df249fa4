/*
 * Fixes spacing around a closing generic bracket at a reported location, making at most one edit
 * per call. Correct finds the file and region through MapperHelper.ExtractFileAndRegion, widens
 * the region end by one column, and confirms that '>' is at index StartColumn - 1. A bracket at
 * the end of the line is left alone. A space right after the bracket is removed. When the line
 * goes on without a space and the next character is not in symbols, a space is added instead. It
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
    public sealed class SA1015ClosingGenericBracketsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Private Constants

        /// <summary>
        /// These characters may follow '&gt;' directly, such as "List&lt;int&gt;()",
        /// "Nullable&lt;int&gt;?" or nested "&gt;&gt;", so no space is added before them.
        /// </summary>
        private static readonly String[] symbols = new[]
            { "(", ")", ">", "?" };

		/// <summary>
		/// The bracket must be found at index StartColumn - 1.
		/// </summary>
		private const string SYMBOL = ">";

        private const string FIX_ID_ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_GENERIC_BRACKET =
            "Add/Remove space around the closing generic bracket";

        private const string ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_GENERIC_BRACKET =
            "Add or Remove a space around the closing generic bracket.";

        #endregion

        #region Public Constructors

        public SA1015ClosingGenericBracketsMustBeSpacedCorrectly(ViolationRule parentRule)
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
                    FIX_ID_ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_GENERIC_BRACKET
                };
            }
        }

        public override String CorrectDescription
        {
            get
            {
                return ADD_OR_REMOVE_SPACE_AROUND_THE_CLOSING_GENERIC_BRACKET;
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
                // The line must reach the reported EndColumn, and '>' must be at index startColumn
                // - 1.
                if (sourceLine != null && sourceLine.Length >= endColumn - offsetIndex
                    && sourceLine.Substring(startColumn - offsetIndex, 1).Equals(SYMBOL))
                {
                    // A bracket that ends the line needs no spacing change.
                    if (sourceLine.Length <= startColumn)
                    {
                        // Without this return, Substring(startColumn, 1) below would read past the
                        // end of the line and throw.
                        return false;
                    }

                    if (sourceLine.Substring(startColumn, 1).Equals(" "))
                    {
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, sourceLine, region);
                        return true;
                    }

                    // For "List<int>()", '>' is in column 9, and index 9 holds '(', which is in
                    // symbols, so no space is added.
                    if (!ElementDeclarationHelper.IsEndOfLine(sourceLine, endColumn) &&
                        !sourceLine.Substring(endColumn, 1).Equals(" ") &&
                        Array.IndexOf(symbols, sourceLine.Substring(endColumn - offsetIndex, 1)) < 0)
                    {
                        ElementDeclarationHelper.AddSpaceAfter(projectFile, region);
                        return true;
                    }

                    if (sourceLine.Substring(endColumn, 1).Equals(" ") &&
                        Array.IndexOf(symbols, sourceLine.Substring(endColumn, 1)) >= 0)
                    {
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, sourceLine, region);
                        return true;
                    }
                }
                else
                {
                    // The line text at the reported location does not hold '>'.
                    throw new CirCorrectException("Internal error - The closing generic bracket symbol not found.");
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
