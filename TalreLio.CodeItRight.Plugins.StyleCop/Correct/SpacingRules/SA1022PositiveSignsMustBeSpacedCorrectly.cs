/*
 * Corrects spacing around a plus sign for one reported violation. Once the reported text is
 * confirmed to be "+", Correct checks three cases in turn and applies the first that fits. It
 * removes a following space, inserts a missing leading space, or deletes a leading space that
 * comes directly after a character listed in AddSpace. It returns true after an edit and false
 * when no case fits or there is no parent rule. An unresolved location or a missing sign throws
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
    public sealed class SA1022PositiveSignsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        /// <summary>
        /// Characters that may sit directly before the sign; when one of them precedes it, no
        /// leading space is added and an existing one is removed.
        /// </summary>
        private static readonly string[] AddSpace = { "[", "(", ")" };

        #region Constructor

        public SA1022PositiveSignsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Properties and indexers

        public override string[] AutoCorrectionOptions
        {
            get { return new[] { "Add/remove space around the positive sign" }; }
        }

        public override string CorrectDescription { get; } = "Add or remove a space around the positive sign.";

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
                    // Copy of the region whose end is moved one column, so endColumn - startColumn
                    // equals 1, the sign's length.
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
                            if (lineText.Substring(startColumn - 1, endColumn - startColumn) == "+")
                            {
                                if (ElementDeclarationHelper.IsFollowedBy(lineText, endColumn, " "))
                                {
                                    ElementDeclarationHelper.RemoveSpaceAfter(projectFile, lineText, reg);
                                    return true;
                                }

                                // In "a=+b" the sign at column 3 follows "=", which is not listed,
                                // so a space is inserted before it; in "[+1" nothing is inserted
                                // because "[" is listed.
                                if (startColumn > 1 && !ElementDeclarationHelper.IsPrecededBy(lineText, startColumn, " ") && Array.IndexOf(AddSpace, lineText.Substring(startColumn - 2, 1)) < 0)
                                {
                                    ElementDeclarationHelper.AddSpaceBefore(projectFile, reg);
                                    return true;
                                }

                                // In "[ +1" the sign sits at column 3 after a space, and column 1
                                // holds "[", so the space is removed. Any sign before column 3
                                // cannot have both a space and a listed character ahead of it.
                                if (startColumn < 3 || !ElementDeclarationHelper.IsPrecededBy(lineText, startColumn, " ") || Array.IndexOf(AddSpace, lineText.Substring(startColumn - 3, 1)) < 0)
                                {
                                    return false;
                                }

                                ElementDeclarationHelper.RemoveSpaceBefore(projectFile, lineText, reg);
                                return true;
                            }
                        }
                    }

                    throw new CirCorrectException("Internal error - The positive sign not found.");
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
