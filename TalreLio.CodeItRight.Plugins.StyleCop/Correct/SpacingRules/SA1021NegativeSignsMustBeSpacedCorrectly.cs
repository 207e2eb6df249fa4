/*
 * Corrects spacing around a minus sign for one reported violation. After confirming the reported
 * text is "-", Correct tries three fixes in order and stops at the first that applies. It removes
 * a space after the sign, adds a space before it, or removes a space before it. Which of the last
 * two applies depends on whether the character before the sign, or before its leading space, is in
 * AddSpace. It returns true after an edit and false when nothing applies or there is no parent
 * rule. It throws CirCorrectException when the location or sign cannot be found.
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
    public sealed class SA1021NegativeSignsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        /// <summary>
        /// Characters after which the sign takes no leading space; a match here stops a space being
        /// added and allows one to be removed.
        /// </summary>
        private static readonly string[] AddSpace = { "[", "(", ")" };

        #region Constructor

        public SA1021NegativeSignsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Properties and indexers

        public override string[] AutoCorrectionOptions
        {
            get { return new[] { "Add/remove space around the negative sign" }; }
        }

        public override string CorrectDescription { get; } = "Add or remove a space around the negative sign.";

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
                    // Works on a copy; after the increment endColumn - startColumn is 1, the
                    // length of the sign.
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
                            if (lineText.Substring(startColumn - 1, endColumn - startColumn) == "-")
                            {
                                if (ElementDeclarationHelper.IsFollowedBy(lineText, endColumn, " "))
                                {
                                    ElementDeclarationHelper.RemoveSpaceAfter(projectFile, lineText, reg);

                                    return true;
                                }

                                // In "x=-1" the sign follows "=", which is not listed, so a space
                                // is added before it; in "(-1" the "(" is listed and nothing is
                                // added.
                                if (startColumn > 1 && !ElementDeclarationHelper.IsPrecededBy(lineText, startColumn, " ") && Array.IndexOf(AddSpace, lineText.Substring(startColumn - 2, 1)) < 0)
                                {
                                    ElementDeclarationHelper.AddSpaceBefore(projectFile, reg);

                                    return true;
                                }

                                // In "( -1" the sign is at column 3, a space precedes it and
                                // column 1 holds "(", so that space is removed. A startColumn
                                // below 3 leaves no room for such a character.
                                if (!ElementDeclarationHelper.IsPrecededBy(lineText, startColumn, " ") || startColumn < 3 || Array.IndexOf(AddSpace, lineText.Substring(startColumn - 3, 1)) < 0)
                                {
                                    return false;
                                }

                                ElementDeclarationHelper.RemoveSpaceBefore(projectFile, lineText, reg);

                                return true;
                            }
                        }
                    }

                    throw new CirCorrectException("Internal error - The negative sign not found.");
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
