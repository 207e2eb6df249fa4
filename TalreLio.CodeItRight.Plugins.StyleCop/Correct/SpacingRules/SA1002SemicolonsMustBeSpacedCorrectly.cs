/*
 * Corrects semicolon spacing for one reported violation. Correct gets the semicolon's file and
 * region from ParentRule and checks that the character at the start column is ";". It then either
 * inserts a missing space after it or deletes a space before it. The trailing space is handled
 * first and the method returns right after any edit, so a semicolon with both problems needs two
 * calls. No parent rule, or correct spacing, yields false; an unresolved location or a missing
 * semicolon throws CirCorrectException.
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
    public sealed class SA1002SemicolonsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Constructor

        public SA1002SemicolonsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Properties and indexers

        public override string[] AutoCorrectionOptions
        {
            get { return new[] { "Add/remove space after the semicolon" }; }
        }

        public override string CorrectDescription { get; } = "Add or remove a space after the semicolon.";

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
                    // Edits a copy of the region. The end column moves one past the semicolon, so
                    // a semicolon at column 12 gives endColumn 13, and the length test below needs
                    // at least 12 characters.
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
                            if (lineText.Substring(startColumn - 1, 1) == ";")
                            {
                                // A semicolon at the end of the line needs no following space, so
                                // only the leading-space case is checked.
                                if (!ElementDeclarationHelper.IsEndOfLine(lineText, endColumn))
                                {
                                    if (!ElementDeclarationHelper.IsFollowedBy(lineText, endColumn, " "))
                                    {
                                        ElementDeclarationHelper.AddSpaceAfter(projectFile, reg);

                                        return true;
                                    }
                                }

                                // With nothing before it on the line, or no space before it, the
                                // semicolon is already correct and false is returned.
                                if (ElementDeclarationHelper.IsLineStart(startColumn) || !ElementDeclarationHelper.IsPrecededBy(lineText, startColumn, " "))
                                {
                                    return false;
                                }

                                ElementDeclarationHelper.RemoveSpaceBefore(projectFile, lineText, reg);

                                return true;
                            }
                        }
                    }

                    throw new CirCorrectException("Internal error - The semicolon symbol not found.");
                }
                else
                {
                    throw new CirCorrectException("Internal error - The element location not found.");
                }
            }

            return false;
        }

        #endregion
    }
}
