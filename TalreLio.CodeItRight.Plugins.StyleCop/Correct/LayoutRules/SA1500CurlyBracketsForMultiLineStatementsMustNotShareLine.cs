/*
 * Corrects a curly bracket that shares its line with other code by moving the bracket's
 * neighbouring text off that line. Correct clones the violation region from ParentRule, widens its
 * end by one column and offset, reads the line text and picks the earliest '{' or '}' on it. If
 * only whitespace comes before the bracket, the region is started at the bracket and
 * LeftShiftPreviousText is applied. Otherwise, if only whitespace comes after it, the region is
 * ended just past it and RightShiftNextText is applied. When there is text on both sides, nothing
 * is edited and false is returned.
 */
using App.Support;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using System;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules {
    /// <summary>
    /// A curly bracket in a C# file in the body of a multiline element shares a line with
    /// another element.
    /// </summary>
    /// <example><code language="cs">
    /// public enum Foo
    /// {
    ///    <b>Bar1 = 1, Bar2 = 2</b> }
    /// }
    /// </code></example>
    [Serializable]
    public sealed class SA1500CurlyBracketsForMultiLineStatementsMustNotShareLine :
    LayoutRulesCorrectBase {
        private const string OptionCorrectDescriptionExpandTheBrace =
        "Add blank line after or before the opening or closing curly bracket";

        private const string CorrectDescriptionCurlyBracketsForMultiLineStatementsMustNotShareLine =
        "Add blank line after or before the opening or closing curly bracket.";

        public SA1500CurlyBracketsForMultiLineStatementsMustNotShareLine(TalreLio.CodeItRight.
        Plugins.StyleCop.Mapper.ViolationRule parentRule) :
        base(parentRule) {
        }

        public override string[] AutoCorrectionOptions {
            get {
                return new string[] { OptionCorrectDescriptionExpandTheBrace };
            }
        }

        public override string CorrectDescription {
            get {
                return CorrectDescriptionCurlyBracketsForMultiLineStatementsMustNotShareLine;
            }
        }

        /// <summary>
        /// The option index is not read, and AutoCorrectionOptions offers a single option. Returns
        /// false without editing when ParentRule is null, when the line text is null, or when the
        /// chosen bracket has code on both sides.
        /// </summary>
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

            // Work on a copy so that the column edits below change the clone rather than
            // regionInfo.
            IRegionInfo elementLocation = (IRegionInfo)regionInfo.Clone();
            elementLocation.EndColumn++;
            elementLocation.EndOffset++;

            string sourceLine = projectFileInfo.GetLineText(elementLocation);

            if(sourceLine == null) {
                return false;
            }

            int startBraceIndex = sourceLine.IndexOf('{');
            int stopBraceIndex = sourceLine.IndexOf('}');

            int braceIndex = startBraceIndex;

            // Example: for "    Bar1 = 1 }", IndexOf gives -1 for '{' and 13 for '}', so
            // braceIndex is 13. When both brackets are present, the smaller index wins.
            if(startBraceIndex >= 0 && stopBraceIndex >= 0) {
                braceIndex = Math.Min(startBraceIndex, stopBraceIndex);
            }
            else if(startBraceIndex < 0) {
                braceIndex = stopBraceIndex;
            }
            else {
                braceIndex = startBraceIndex;
            }

            if(braceIndex < 0) {
                throw new CirCorrectException("Internal error - The open/close curly bracket symbol not found.");
            }

            string textBeforeBracket = sourceLine.Substring(0, braceIndex);

            if(ElementDeclarationHelper.IsEmptyOrWhitespace(textBeforeBracket)) {
                // The column is the zero-based index plus one, so for "{ int x;" a braceIndex of 0
                // gives StartColumn 1.
                elementLocation.StartColumn = braceIndex + 1;
                ElementDeclarationHelper.LeftShiftPreviousText(projectFileInfo, elementLocation,
                ElementDeclarationHelper.BeforeLineText(sourceLine));

                return true;
            }

            string textAfterBrace = sourceLine.Substring(braceIndex + 1);

            if(ElementDeclarationHelper.IsEmptyOrWhitespace(textAfterBrace)) {
                // The end is set to the column just after the bracket (index + 2), extended by the
                // result of GetTrailingWhitestace on the text that follows it.
                elementLocation.EndColumn = braceIndex + 2 +
                ElementDeclarationHelper.GetTrailingWhitestace(textAfterBrace);
                ElementDeclarationHelper.RightShiftNextText(projectFileInfo, elementLocation,
                ElementDeclarationHelper.BeforeLineText(sourceLine));

                return true;
            }

            return false;
        }
    }
}
