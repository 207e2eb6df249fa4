/*
 * Corrects keyword spacing for one reported violation. Correct gets the file and region from
 * ParentRule and reads the keyword text from the line. It then adds a space after a keyword from
 * AddSpace when none follows, or removes the space after a keyword from RemSpace when one does.
 * Each call makes at most one edit and returns true only when it edits. It returns false when
 * there is no parent rule or nothing to change, and throws CirCorrectException when the location
 * or keyword cannot be read.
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
    public sealed class SA1000KeywordsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        private static readonly string[] AddSpace =
        {
            "catch", "fixed", "for", "foreach", "from", "group", "if", "in", "into", "join", "let", "lock", "orderby", "return", "select", "stackalloc", "switch", "throw",
            "using", "where", "while", "yield"
        };

        /// <summary>
        /// Keywords that must not be followed by a space; a keyword in neither array is left alone
        /// and false is returned.
        /// </summary>
        private static readonly string[] RemSpace = { "checked", "default", "sizeof", "typeof", "unchecked" };

        #region Constructor

        public SA1000KeywordsMustBeSpacedCorrectly(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Properties and indexers

        public override string[] AutoCorrectionOptions
        {
            // There is only one option, so Correct never reads correctionOptionIndex.
            get { return new[] { "Add/remove space after the keyword" }; }
        }

        public override string CorrectDescription { get; } = "Add or remove a space after the keyword.";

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
                    // Works on a copy so the parent rule's own region is unchanged. After the
                    // increment, endColumn - startColumn is the keyword length: "if" at start 5,
                    // end 6 becomes end 7, and Substring(4, 2) yields "if".
                    var reg = (IRegionInfo)regionInfo.Clone();
                    reg.EndColumn++;
                    reg.EndOffset++;

                    var lineText = projectFile.GetLineText(reg);
                    var startColumn = reg.StartColumn;
                    var endColumn = reg.EndColumn;

                    if (lineText != null)
                    {
                        // This reduces to lineText.Length >= endColumn, so a character must exist
                        // after the keyword; otherwise control falls through to the exception
                        // below.
                        if (lineText.Length >= startColumn + (endColumn - startColumn))
                        {
                            var keyword = lineText.Substring(startColumn - 1, endColumn - startColumn);

                            if (Array.IndexOf(AddSpace, keyword) >= 0)
                            {
                                if (!ElementDeclarationHelper.IsFollowedBy(lineText, endColumn, " "))
                                {
                                    ElementDeclarationHelper.AddSpaceAfter(projectFile, reg);

                                    return true;
                                }
                            }

                            if (Array.IndexOf(RemSpace, keyword) >= 0)
                            {
                                if (ElementDeclarationHelper.IsFollowedBy(lineText, endColumn, " "))
                                {
                                    ElementDeclarationHelper.RemoveSpaceAfter(projectFile, lineText, reg);

                                    return true;
                                }
                            }

                            return false;
                        }
                    }

                    throw new CirCorrectException("Internal error - The keyword not found.");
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
