/*
 * Removes the empty parameter parentheses after a delegate declaration, as in "public delegate
 * void Test()". Correct reads the violation line through a cloned region, used as is with no
 * widening, and finds the word delegate with DelegateMatcher. It then takes the first '(' after
 * the match and the first ')' after that '('. The region's columns are set to span both
 * characters, and ReplaceCodeBlock replaces them with an empty string.
 */
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using System;
using System.Text.RegularExpressions;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.MaintainabilityRules {
    /// <summary>
    /// A delegate statement uses unnecessary parenthesis.
    /// </summary>
    /// <example><code language="cs">
    /// public delegate void Test<b>()</b>
    /// </code></example>
    [Serializable]
    public sealed class SA1410RemoveDelegateParenthesisWhenPossible :
    MaintainabilityRulesCorrectBase {
        private const string OptionCorrectDescriptionRemoveUnnecessaryParenthesis =
        "Remove the unnecessary parenthesis";

        private const string CorrectDescriptionRemoveDelegateParenthesisWhenPossible =
        "Remove the unnecessary parenthesis.";

        public SA1410RemoveDelegateParenthesisWhenPossible(TalreLio.CodeItRight.Plugins.StyleCop.
        Mapper.ViolationRule parentRule) :
        base(parentRule) {
        }

        // Match the 'delegate' keyword; the first parenthesis that comes after it is the one
        // to remove. Note that there may be whitespace in between the 'delegate' keyword
        // and the parenthesis.
        private static readonly Regex DelegateMatcher =
        new Regex(@"delegate\s*(\s*)", RegexOptions.Compiled);

        public override string[] AutoCorrectionOptions {
            get {
                return new string[] { OptionCorrectDescriptionRemoveUnnecessaryParenthesis };
            }
        }

        public override string CorrectDescription {
            get {
                return CorrectDescriptionRemoveDelegateParenthesisWhenPossible;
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

            // The parentheses in the pattern are a regex group, not literal characters, so
            // Match.Index is where delegate starts. The '(' is located by the search below.
            Match match = DelegateMatcher.Match(sourceLine);

            if(match == null || !match.Success) {
                throw new CirCorrectException("Internal error - The delegate keyword not found.");
            }

            int parenthesisIndex = sourceLine.Substring(match.Index).IndexOf('(');

            if(parenthesisIndex < 0) {
                throw new CirCorrectException("Internal error - The delegate parenthesis not found.");
            }

            // Example: in "public delegate void Test();", delegate starts at index 7 and '(' is 18
            // characters further on, so StartColumn is 7 + 18 + 1 = 26.
            elementLocation.StartColumn = match.Index +
            parenthesisIndex + 1;

            // This is the absolute index of ')' plus one. For "();" starting at index 25 it gives
            // 1 + 1 + 25 = 27, so EndColumn is 28, one column past ')'. If no ')' follows, IndexOf
            // gives -1 and EndColumn equals StartColumn.
            int parethesisEndIndex = sourceLine.Substring(match.Index +
            parenthesisIndex).IndexOf(')') + 1 +
            match.Index + parenthesisIndex;

            elementLocation.EndColumn = parethesisEndIndex + 1;
            projectFileInfo.ReplaceCodeBlock(elementLocation, string.Empty);

            return true;
        }
    }
}
