/*
 * Deletes one of several consecutive blank lines. Correct reads the violation line through a
 * cloned region widened by one column. It checks that the text is non-empty, all whitespace and
 * contains a line-break character. It then replaces the span from column 1 of that line to column
 * 1 of the next line with an empty string, removing the line together with its break.
 */
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using System;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules {
    /// <summary>
    /// The file contains two or more consecutive blank lines.
    /// </summary>
    /// <example><code language="cs">
    /// public class Foo
    ///    {
    ///    }
    /// <b>
    /// </b>
    /// <b>
    /// </b>
    ///
    /// public class Foo2
    ///    {
    ///    }
    /// </code></example>
    [Serializable]
    public sealed class SA1507CodeMustNotContainMultipleBlankLinesInARow :
    LayoutRulesCorrectBase {
        private const string OptionCorrectDescriptionRemoveBlankLine =
        "Remove the extra blank line";

        private const string CorrectDescriptionCodeMustNotContainMultipleBlankLinesInARow =
        "Remove the extra blank line.";

        public SA1507CodeMustNotContainMultipleBlankLinesInARow(TalreLio.CodeItRight.Plugins.StyleCop.
        Mapper.ViolationRule parentRule) :
        base(parentRule) {
        }

        public override string[] AutoCorrectionOptions {
            get {
                return new string[] { OptionCorrectDescriptionRemoveBlankLine };
            }
        }

        public override string CorrectDescription {
            get {
                return CorrectDescriptionCodeMustNotContainMultipleBlankLinesInARow;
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
            elementLocation.EndColumn++;
            elementLocation.EndOffset++;

            string sourceLine = projectFileInfo.GetLineText(elementLocation);

            // An empty string is rejected as well as a non-blank one, because the text must carry
            // the line's own break character, which Trim strips.
            if(sourceLine == null || sourceLine.Length <= 0 ||
            sourceLine.Trim().Length != 0) {

                throw new CirCorrectException("Internal error - The blank line not found.");
            }

            if(sourceLine.IndexOf('\n') == -1 && sourceLine.IndexOf('\r') == -1) {
                throw new CirCorrectException("Internal error - The blank line not found.");
            }

            elementLocation.StartColumn = 1;
            elementLocation.EndLine = elementLocation.StartLine + 1;
            elementLocation.EndColumn = 1;
            projectFileInfo.ReplaceCodeBlock(elementLocation, string.Empty);

            return true;
        }
    }
}
