/*
 * Removes the space between a preprocessor directive's hash mark and its keyword. The reported
 * region is taken to start at the hash, and the column after it is checked for a space. The region
 * is then reshaped around the hash before RemoveSpaceAfter is called. No parent rule returns
 * false; a missing location, or no space after the hash, throws CirCorrectException.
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
    public sealed class SA1006PreprocessorKeywordsMustNotBePrecededBySpace : SpacingRulesCorrectBase
    {
        #region Constructor

        public SA1006PreprocessorKeywordsMustNotBePrecededBySpace(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Properties and indexers

        public override string[] AutoCorrectionOptions
        {
            get { return new[] { "Remove a space between the opening hash mark and the preprocessor-type keyword" }; }
        }

        public override string CorrectDescription { get; } = "Remove a space between the opening hash mark and the preprocessor-type keyword.";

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
                    var reg = (IRegionInfo)regionInfo.Clone();

                    var lineText = projectFile.GetLineText(reg);

                    // This is the column just after the hash; unlike the other spacing
                    // corrections, the region is not widened here.
                    var startColumn = reg.StartColumn + "#".Length;

                    var endColumn = startColumn;

                    if (ElementDeclarationHelper.IsFollowedBy(lineText, startColumn, " "))
                    {
                        // With the hash at column 4, the region becomes columns 4 to 5, the hash
                        // and the column after it, and that is what RemoveSpaceAfter receives.
                        reg.StartColumn = startColumn - 1;
                        reg.EndColumn = endColumn;
                        ElementDeclarationHelper.RemoveSpaceAfter(projectFile, lineText, reg);

                        return true;
                    }

                    throw new CirCorrectException("Internal error - The comment not found.");
                }

                throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        #endregion
    }
}
