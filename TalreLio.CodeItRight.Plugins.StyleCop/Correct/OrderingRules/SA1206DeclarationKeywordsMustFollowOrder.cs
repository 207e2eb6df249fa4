/*
 * Rewrites the declaration line of a flagged element so that its keywords appear in the required
 * order, editing only the element's first line. Correct finds the element's file and region
 * through the parent rule, reads that line, and checks that a declaration can be parsed there. It
 * then moves the keywords and writes the whole line back in one replacement.
 */
using System;
using App.Support;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.OrderingRules
{
    [Serializable]
    public sealed class SA1206DeclarationKeywordsMustFollowOrder : OrderingRulesCorrectBase
    {
	    #region Constructors

        /// <summary>
        /// Initializes a new instance of the SA1206DeclarationKeywordsMustFollowOrder class.
        /// </summary>
        public SA1206DeclarationKeywordsMustFollowOrder(ViolationRule parentRule) : base(parentRule)
        { }

	    #endregion

        #region Properties

        /// <summary>
        /// Gets the text short descriptions of the auto corrections options.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new string[] { "Re-order the keywords in the element’s declaration" }; }
        }

        /// <summary>
        /// Gets the description of the code correction.
        /// </summary>
        public override string CorrectDescription
        {
            get { return "Re-order the keywords in the element’s declaration."; }
        }

        #endregion

	    #region Methods

        /// <summary>
        /// Corrects the code.
        /// </summary>
        /// <param name="correctionOptionIndex">The selected correction option index. Use this param to change the behavior of the code fixing.</param>
        /// <returns><value>True</value> if the code was modified.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo projectFile;
                IRegionInfo region;
                ParentRule.ResolveElementLocation(out projectFile, out region);
                if (projectFile != null)
                {
                    // The clone is edited below, while the untouched original region is still what
                    // TryParseAtRegion receives.
                    IRegionInfo declarationRegion = (IRegionInfo)region.Clone();

                    string line = projectFile.GetLineText(declarationRegion);
                    // A null or empty line skips the edit and ends in the final return of false.
                    if (line != null)
                    {
                        if (line.Length > 0)
                        {
                            object declarationText;
                            // Fails loudly when no declaration is parsed at the region, so a line
                            // that is not a declaration is never rewritten.
                            if (!ElementDeclarationHelper.TryParseAtRegion(projectFile, region, line, out declarationText))
                            {
                                throw new CirCorrectException("Internal error - The element declaration not found.");
                            }

                            // Each moved keyword goes right after the line's indentation.
                            string indent = ElementDeclarationHelper.BeforeLineText(line);

                            // The call order sets the result: each call puts its keyword right
                            // after the indentation, so the last call's keyword ends up leftmost.
                            // For example, "    static public void F()" becomes "    public static
                            // void F()" once static and then public have been moved.
                            ReplaceModifier(ref line, "static", indent);
                            ReplaceModifier(ref line, "private", indent);
                            ReplaceModifier(ref line, "internal", indent);
                            ReplaceModifier(ref line, "protected", indent);
                            ReplaceModifier(ref line, "public", indent);

                            // The region is widened to the whole start line, from column 1 to
                            // column 1 of the next line, so the rebuilt line replaces the old one
                            // entirely.
                            declarationRegion.StartColumn = 1;
                            declarationRegion.EndLine = declarationRegion.StartLine + 1;
                            declarationRegion.EndColumn = 1;

                            projectFile.ReplaceCodeBlock(declarationRegion, line, true);

                            return true;
                        }
                    }
                }
                else
                {
                    // A rule with no resolvable file is treated as an internal error, unlike a
                    // missing parent rule, which just returns false.
                    throw new CirCorrectException("Internal error - The element location not found.");
                }
            }

            return false;
        }

	    #endregion
    }
}
