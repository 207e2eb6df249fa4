/*
 * Removes the blank line that follows an opening curly bracket. Correct reads the violation line
 * through a cloned region widened by one column and requires a '{' on it. It then asks
 * GetLineAfterText for the following line, using a second clone of the region. That line must
 * exist and be all whitespace, or a CirCorrectException is thrown. RemoveText then deletes the
 * line and true is returned.
 */
using App.Support;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using System;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules {
    /// <summary>
    /// An opening curly bracket is followed by a blank line.
    /// </summary>
    /// <example><code language="cs">
    /// class Foo
    /// <b>{</b>
    ///    private static void MyFunc()
    ///    {
    ///    }
    ///
    ///    private int MyFunc2()
    ///    {
    ///    }
    /// <b>}</b>
    /// </code></example>
    [Serializable]
    public sealed class SA1505OpeningCurlyBracketsMustNotBeFollowedByBlankLine :
    LayoutRulesCorrectBase {
        private const string OptionCorrectDescriptionVerRemoveBlankLine =
        "Remove the blank line following the opening curly bracket";

        private const string CorrectDescriptionOpeningCurlyBracketsMustNotBeFollowedByBlankLine =
        "Remove the blank line following the opening curly bracket.";

        public SA1505OpeningCurlyBracketsMustNotBeFollowedByBlankLine(TalreLio.CodeItRight.Plugins.
        StyleCop.Mapper.ViolationRule parentRule) :
        base(parentRule) {
        }

        public override string[] AutoCorrectionOptions {
            get {
                return new string[] { OptionCorrectDescriptionVerRemoveBlankLine };
            }
        }

        public override string CorrectDescription {
            get {
                return CorrectDescriptionOpeningCurlyBracketsMustNotBeFollowedByBlankLine;
            }
        }

        /// <summary>
        /// The option index is not read. False is returned only when ParentRule or the line text is
        /// null, and every other failure detected here throws.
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

            int braceIndex = sourceLine.IndexOf('{');

            if(braceIndex < 0) {
                throw new CirCorrectException(
                "Internal error - The open close curly bracket symbols not found.");
            }

            // The same region copy is handed to both GetLineAfterText and RemoveText. Any change
            // the first call makes to it is therefore seen by the second, while elementLocation
            // stays separate.
            IRegionInfo lineRegionInfo = (IRegionInfo)elementLocation.Clone();

            string nextLine = ElementDeclarationHelper.GetLineAfterText(projectFileInfo,
            lineRegionInfo);

            // A line holding only spaces or tabs counts as blank because Trim removes them. A null
            // result is rejected in the same way as a non-blank line.
            if(nextLine == null || nextLine.Trim().Length != 0) {
                throw new CirCorrectException(
                "Internal error - The blank line not found.");
            }

            ElementDeclarationHelper.RemoveText(projectFileInfo, nextLine, lineRegionInfo);

            return true;
        }
    }
}
