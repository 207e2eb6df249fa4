/*
 * Expands a block written on one line, such as "{ DoSomething(); }", so that its brackets and body
 * no longer share that line. SA1502ElementMustNotBeOnASingleLine derives from this class and
 * reuses the same correction. Correct reads the violation line through a cloned region widened by
 * one column and finds the first '{' and the first '}'. It moves the closing bracket first, with
 * LeftShiftPreviousText. When non-blank text lies between the brackets, it then applies
 * RightShiftNextText after the opening bracket. If only whitespace precedes that bracket, it also
 * applies LeftShiftPreviousText at it.
 */
using App.Support;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using System;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules {
    /// <summary>
    /// A statement, within a C# file, is written on a single line.
    /// </summary>
    /// <example><code language="cs">
    /// public void Foo()
    /// <b>{
    ///    DoSomething(); }
    /// </b>
    /// </code></example>
    [Serializable]
    public class SA1501StatementMustNotBeOnASingleLine :
    LayoutRulesCorrectBase {
        private const string OptionCorrectDescriptionExpandStatement =
        "Add blank lines to expand a statement across multiple lines";

        private const string CorrectDescriptionStatementMustNotBeOnASingleLine =
        "Add blank lines to expand a statement across multiple lines.";

        public SA1501StatementMustNotBeOnASingleLine(TalreLio.CodeItRight.Plugins.StyleCop.Mapper.
        ViolationRule parentRule) :
        base(parentRule) {
        }

        public override string[] AutoCorrectionOptions {
            get {
                return new string[] { OptionCorrectDescriptionExpandStatement };
            }
        }

        public override string CorrectDescription {
            get {
                return CorrectDescriptionStatementMustNotBeOnASingleLine;
            }
        }

        /// <summary>
        /// Returns false without editing when text other than whitespace follows the closing
        /// bracket on the line. It throws when no opening bracket is found or the first
        /// closing bracket does not come after it.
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

            IRegionInfo elementLocation = (IRegionInfo)regionInfo.Clone();

            elementLocation.EndColumn++;
            elementLocation.EndOffset++;

            string sourceLine = projectFileInfo.GetLineText(elementLocation);

            if(sourceLine == null) {
                return false;
            }

            int startBraceIndex = sourceLine.IndexOf('{');
            int stopBraceIndex = sourceLine.IndexOf('}');

            // The line needs a '{' and a '}' that comes after it. For example, "} else {" fails
            // because its first '}' comes before its '{'.
            if(startBraceIndex < 0 || stopBraceIndex <= startBraceIndex) {
                throw new CirCorrectException(
                "Internal error - The open and close curly bracket symbols not found.");
            }

            string textBeforeBrace = sourceLine.Substring(0, startBraceIndex);
            string textAfterBrace = sourceLine.Substring(startBraceIndex + 1);

            // Computed once from the unedited line and reused as the text argument for every shift
            // below.
            string leadingString =
            ElementDeclarationHelper.BeforeLineText(sourceLine);

            if(!ElementDeclarationHelper.IsEmptyOrWhitespace(
            sourceLine.Substring(stopBraceIndex + 1))) {

                return false;
            }

            // The closing bracket, at the higher column, is handled first, so startBraceIndex,
            // taken from the unedited line, still gives the right column for the later edits.
            // Example: in "{ DoSomething(); }" the '}' is at index 17, so StartColumn is 18.
            elementLocation.StartColumn = stopBraceIndex + 1;

            ElementDeclarationHelper.LeftShiftPreviousText(projectFileInfo, elementLocation,
            leadingString);

            string restTextInLine = sourceLine.Substring(startBraceIndex + 1,
            stopBraceIndex - startBraceIndex - 1);

            // For an empty block such as "{ }", this branch is skipped and only the closing
            // bracket has been moved before true is returned.
            if(restTextInLine.Trim().Length > 0) {

                elementLocation.EndColumn = startBraceIndex + 2 +
                ElementDeclarationHelper.GetTrailingWhitestace(textAfterBrace);

                // Unlike the shift for the closing bracket, the text passed here is leadingString
                // followed by ElementDeclarationHelper.Space.
                ElementDeclarationHelper.RightShiftNextText(
                projectFileInfo, elementLocation,
                leadingString + ElementDeclarationHelper.Space);
                elementLocation.StartColumn = startBraceIndex + 1;

                if(ElementDeclarationHelper.IsEmptyOrWhitespace(textBeforeBrace)) {
                    ElementDeclarationHelper.LeftShiftPreviousText(projectFileInfo, elementLocation,
                    leadingString);
                }
            }

            return true;
        }
    }
}
