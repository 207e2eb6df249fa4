/*
 * Removes the empty parentheses from an attribute usage, turning "[Browsable()]" into
 * "[Browsable]". Correct reads the violation line through a cloned region that is not widened. It
 * uses AttributeMatcher to find the first ']' together with any whitespace before it. It then
 * takes the last '(' before that match and the first ')' after that '('. ReplaceCodeBlock replaces
 * the span from one to the other, inclusive, with an empty string.
 */
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using System;
using System.Text.RegularExpressions;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.MaintainabilityRules {
    /// <summary>
    /// An attribute constructor uses unnecessary parenthesis.
    /// </summary>
    /// <example><code language="cs">
    /// <para>[Browsable<b>()</b>]</para>
    /// </code></example>
    [Serializable]
    public sealed class SA1411AttributeConstructorMustNotUseUnnecessaryParenthesis :
    MaintainabilityRulesCorrectBase {
        private const string OptionCorrectDescriptionRemoveUnnecessaryParenthesis =
        "Remove the unnecessary parenthesis";

        private const string CorrectDescriptionAttributeConstructorMustNotUseUnnecessaryParenthesis =
        "Remove the unnecessary parenthesis.";

        public SA1411AttributeConstructorMustNotUseUnnecessaryParenthesis(TalreLio.CodeItRight.
        Plugins.StyleCop.Mapper.ViolationRule parentRule) :
        base(parentRule) {
        }

        /// <summary>
        /// The parentheses in this pattern form a regex group, so it matches a ']' together with
        /// any whitespace before it, not a literal "()".
        /// </summary>
        private static readonly Regex AttributeMatcher = new Regex(@"(\s*)\s*]",
        RegexOptions.Compiled);

        public override string[] AutoCorrectionOptions {
            get {
                return new string[] { OptionCorrectDescriptionRemoveUnnecessaryParenthesis };
            }
        }

        public override string CorrectDescription {
            get {
                return CorrectDescriptionAttributeConstructorMustNotUseUnnecessaryParenthesis;
            }
        }

        public override bool Correct(int correctionOptionIndex)  {
            if(ParentRule == null) {
                return false;
            }

            IProjectFileInfo projectFileInfo;
            IRegionInfo regionInfo;
            MapperHelper.ExtractFileAndRegion(ParentRule, out projectFileInfo, out regionInfo);

            if(projectFileInfo == null) {
                throw new CirCorrectException("Internal error - The element location not found.");
            }

            IRegionInfo elementLocation = (IRegionInfo)regionInfo.Clone();

            string sourceLine = projectFileInfo.GetLineText(elementLocation);

            if(sourceLine == null) {
                return false;
            }

            if(sourceLine.Length <= 0) {
                return false;
            }

            Match match = AttributeMatcher.Match(sourceLine);

            if(match == null || !match.Success) {
                throw new CirCorrectException("Internal error - The delegate keyword not found.");
            }

            // Searching backwards from the first ']' picks the parenthesis nearest to it. In
            // "[A(), B()]" that is the one after B.
            int parenthesisIndex = sourceLine.Substring(0,
            match.Index).LastIndexOf('(');

            if(parenthesisIndex < 0) {
                throw new CirCorrectException("Internal error - The parenthesis not found.");
            }

            // Example: in "[Browsable()]" the match is at index 12 and '(' is at index 10, so
            // StartColumn is 11. The ')' is found one character further on, at index 12, so
            // EndColumn is 13, one column past it.
            elementLocation.StartColumn = parenthesisIndex + 1;
            int parethesisEndIndex = sourceLine.Substring(parenthesisIndex).IndexOf(
            ')') + 1 + parenthesisIndex;
            elementLocation.EndColumn = parethesisEndIndex + 1;

            projectFileInfo.ReplaceCodeBlock(elementLocation, string.Empty);

            return true;
        }
    }
}
