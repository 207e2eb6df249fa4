/*
 * Corrects comma spacing for one reported violation. Correct gets the comma's file and region from
 * ParentRule and confirms that the character at the start column is a comma. It then either adds a
 * missing space after the comma or removes a space before it. Only one edit is made per call, and
 * the trailing space is tried first, so a comma that needs both fixes needs two calls. A missing
 * location or comma throws CirCorrectException; no parent rule, or nothing to fix, returns false.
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
    public sealed class SA1001CommasMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        #region Constructor

        public SA1001CommasMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Properties and indexers

        public override string[] AutoCorrectionOptions
        {
            get { return new[] { "Add/remove space after the comma" }; }
        }

        public override string CorrectDescription { get; } = "Add or remove a space after the comma.";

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
                    // Copies the region so the parent rule's own region is untouched. For a comma
                    // reported at start and end column 8, endColumn becomes 9, the column just
                    // past the comma.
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
                            if (lineText.Substring(startColumn - 1, 1) == ",")
                            {
                                // A comma that ends the line needs no trailing space, so only the
                                // leading-space check below applies.
                                if (!ElementDeclarationHelper.IsEndOfLine(lineText, endColumn))
                                {
                                    if (!ElementDeclarationHelper.IsFollowedBy(lineText, endColumn, " "))
                                    {
                                        ElementDeclarationHelper.AddSpaceAfter(projectFile, reg);

                                        return true;
                                    }
                                }

                                // The space before the comma is removed only when the comma is not
                                // first on the line and a space does precede it; otherwise nothing
                                // is wrong and false is returned.
                                if (ElementDeclarationHelper.IsLineStart(startColumn) || !ElementDeclarationHelper.IsPrecededBy(lineText, startColumn, " "))
                                {
                                    return false;
                                }

                                ElementDeclarationHelper.RemoveSpaceBefore(projectFile, lineText, reg);

                                return true;
                            }
                        }
                    }

                    throw new CirCorrectException("Internal error - The comma symbol not found.");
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
