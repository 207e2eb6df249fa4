/*
 * Collapses a run of spaces to a single space. Correct widens the reported region by one column
 * and checks that every character in it is a space. It then moves the start one column right, so
 * the first space stays outside the region passed to RemoveRegionOnly. No parent rule returns
 * false. A missing location, or a region holding anything but spaces, such as a tab, throws
 * CirCorrectException.
 */
using System;
using App.Support;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    [Serializable]
    public sealed class SA1025CodeMustNotContainMultipleWhitespaceInARow : SpacingRulesCorrectBase
    {
        #region Constructor

        public SA1025CodeMustNotContainMultipleWhitespaceInARow(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Properties and indexers

        public override string[] AutoCorrectionOptions
        {
            get { return new[] { "Remove the extra whitespace characters" }; }
        }

        public override string CorrectDescription { get; } = "Remove the extra whitespace characters.";

        #endregion

        #region Methods

        public override bool Correct(int correctionOptionIndex)
        {
            IProjectFileInfo projectFile = null;
            IRegionInfo regionInfo = null;

            if (ParentRule != null)
            {
                ParentRule.ResolveElementLocation(out projectFile, out regionInfo);

                if (projectFile != null)
                {
                    // After the increment, endColumn - startColumn is the run length: spaces at
                    // columns 5 to 7 give end 8 and a length of 3.
                    var reg = (IRegionInfo)regionInfo.Clone();
                    reg.EndColumn++;
                    reg.EndOffset++;
                    var lineText = projectFile.GetLineText(reg);
                    var startColumn = reg.StartColumn;
                    var endColumn = reg.EndColumn;

                    if (lineText != null)
                    {
                        if (lineText.Length >= endColumn - 1)
                        {
                            if (lineText.Substring(startColumn - 1, endColumn - startColumn) == new string(' ', endColumn - startColumn))
                            {
                                // Keeps one space: for that run, the region passed on starts at
                                // column 6, leaving column 5 in place.
                                reg.StartColumn++;

                                ElementDeclarationHelper.RemoveRegionOnly(projectFile, reg);

                                return true;
                            }
                        }
                    }

                    throw new CirCorrectException("Internal error - The white space symbol not found.");
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        #endregion
    }
}
