/*
 * Inserts a missing access modifier at the start of a flagged declaration line. Correct asks
 * ParentRule for the file and region of the violation, reads that line, and requires
 * ElementDeclarationHelper to parse a declaration there before going on. The element kind is read
 * from the rule's Name through the violation regex and picks the modifier: "internal" for class,
 * struct, interface and delegate, "public" for enum, and "private" for method, property, indexer,
 * event, field and constructor. The modifier and a trailing space are inserted at the column
 * derived from ElementDeclarationHelper.BeforeLineTextLength. A missing location, declaration or
 * kind mismatch throws CirCorrectException, while the other unhandled cases return false.
 */
using System;
using App.Support;
using System.Text.RegularExpressions;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.MaintainabilityRules
{
    /// <summary>
    /// Represents the SA1400AccessModifierMustBeDeclared StyleCop correction.
    /// </summary>
    [Serializable]
    public sealed class SA1400AccessModifierMustBeDeclared : MaintainabilityRulesCorrectBase
    {
        #region Constants

        /// <summary>
        /// This is the only entry of AutoCorrectionOptions, so its index is 0; Correct never reads
        /// correctionOptionIndex.
        /// </summary>
        private const string RemoveCorrectionOption = "Add an access modifier to the declaration of the element";

        private const string CorrectionDescription = "Add an access modifier to the declaration of the element.";

        #endregion

        #region Fields

        /// <summary>
        /// Defines the violation regular expression pattern.
        /// </summary>
        private static readonly Regex _violationRegex = new Regex("The (?<memberType>[^\\s]+) must have an access modifier.",
            RegexOptions.Compiled);

        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="SA1400AccessModifierMustBeDeclared"/> class.
        /// </summary>
        /// <param name="parentRule">The parent rule.</param>
        public SA1400AccessModifierMustBeDeclared(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region ICorrect Members

        /// <summary>
        /// Gets a collection of strings that describes the single corrections for an architectural rule's violation.
        /// </summary>
        /// <value><see langword="string[]" />- A collection of strings that describes the single corrections for an architectural rule's violation.</value>
        /// <returns>A collection of strings that describes the single corrections for an architectural rule's violation.</returns>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // A new array is built on each get, so a caller that changes it does not affect
                // later calls.
                return new[]
                {
                    RemoveCorrectionOption
                };
            }
        }

        /// <summary>
        /// Gets the architectural rule's correction description.
        /// </summary>
        /// <value><see langword="string" />- The architectural rule's correction description.</value>
        /// <returns>A string that represents the architectural rule's correction description.</returns>
        public override string CorrectDescription
        {
            get { return CorrectionDescription; }
        }

        /// <summary>
        /// Performs the correction.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
        /// <returns><see langword="true" />- The correction was successful; <see langword="false" />- The correction process failed.</returns>
        /// <exception cref="CirCorrectException"></exception>
        public override bool Correct(int correctionOptionIndex)
        {
            IProjectFileInfo projectInfo;
            IRegionInfo violationLocation;

            if (ParentRule != null)
            {
                // ParentRule supplies both outputs; only projectInfo is null-checked, and
                // violationLocation is used as if it is set whenever projectInfo is.
                ParentRule.ResolveElementLocation(out projectInfo, out violationLocation);

                if (projectInfo != null)
                {
                    // The clone gets its columns changed further down, while the original
                    // violationLocation is still passed unchanged to TryParseAtRegion.
                    var tmpViolationLocation = (IRegionInfo) violationLocation.Clone();

                    string lineText = projectInfo.GetLineText(tmpViolationLocation);

                    if (lineText != null)
                    {
                        // A null or empty line skips all edits and ends in return false, not in an
                        // exception.
                        if (lineText.Length > 0)
                        {
                            object codeMember;
                            // codeMember is used only by the type checks in the switch below.
                            if (!ElementDeclarationHelper.TryParseAtRegion(projectInfo, violationLocation, lineText, out codeMember))
                                throw new CirCorrectException("Internal error - The element declaration not found.");
                            
                            // violation message
                            var m = _violationRegex.Match(ParentRule.Name);
                            if (m != null)
                            {
                                // If the rule name does not fit the pattern, no prefix is chosen
                                // and the method returns false.
                                if (m.Success)
                                {
                                    // try to get the member type where the violation occurred
                                    string correctPrefix = null;
                                    // For a name such as "The field must have an access modifier."
                                    // the group captures "field", the run of non-whitespace after
                                    // "The ".
                                    var memberType = m.Groups["memberType"];

                                    if (memberType != null)
                                    {
                                        string mType = memberType.Value;
                                        if (mType != null)
                                        {
                                            // Matching is exact and case sensitive; any other word
                                            // leaves correctPrefix null, so nothing is edited and
                                            // false is returned.
                                            switch (mType)
                                            {
                                                case "class":
                                                case "struct":
                                                case "interface":
                                                case "delegate":
                                                    // Type-level kinds must have parsed to an IType,
                                                    // otherwise the parse and the message disagree and
                                                    // the correction stops with an exception.
                                                    if (!(codeMember is IType))
                                                        throw new CirCorrectException("Internal error - The " +
                                                                                      memberType.Value +
                                                                                      " declaration not found.");

                                                    correctPrefix = "internal";
                                                    break;
                                                case "enum":
                                                    if (!(codeMember is IType))
                                                        throw new CirCorrectException("Internal error - The " +
                                                                                      memberType.Value +
                                                                                      " declaration not found.");

                                                    // Unlike the other type kinds, an enum gets "public"
                                                    // here.
                                                    correctPrefix = "public";
                                                    break;
                                                case "method":
                                                case "property":
                                                case "indexer":
                                                case "event":
                                                case "field":
                                                    // Member-level kinds must have parsed to an IMember.
                                                    if (!(codeMember is IMember))
                                                        throw new CirCorrectException("Internal error - The " +
                                                                                      memberType.Value +
                                                                                      " declaration not found.");

                                                    correctPrefix = "private";
                                                    break;
                                                case "constructor":
                                                    if (!(codeMember is IMember))
                                                        throw new CirCorrectException("Internal error - The " +
                                                                                      memberType.Value +
                                                                                      " declaration not found.");

                                                    // A constructor gets the implicit private.
                                                    correctPrefix = "private";
                                                    break;
                                            }
                                        }
                                    }

                                    // A null prefix here means the kind was not one of the listed
                                    // cases.
                                    if (correctPrefix != null)
                                    {
                                        // check the existing access modifier begin source line
                                        if (lineText.TrimStart().Length > correctPrefix.Length)
                                        {
                                            // Only the chosen prefix is compared; for "    class
                                            // Foo" the trimmed text "class Foo" (9 characters) is
                                            // longer than "internal" (8) but does not start with
                                            // it, so the edit goes ahead.
                                            if (lineText.TrimStart().StartsWith(correctPrefix))
                                                throw new CirCorrectException(
                                                    "Internal error - The element already has a modifier.");
                                        }

                                        // The helper's result is taken as a zero-based offset into
                                        // lineText and turned into the one-based column the region
                                        // uses.
                                        int firstIndex = ElementDeclarationHelper.BeforeLineTextLength(lineText);
                                        tmpViolationLocation.StartColumn = firstIndex + 1; // one based identifier
                                        // Equal start and end columns make an empty region, so the
                                        // replacement inserts text without deleting any.
                                        tmpViolationLocation.EndColumn = tmpViolationLocation.StartColumn;

                                        // If the helper returned 4 for "    class Foo", the region
                                        // is column 5 to 5 and the line becomes "    internal
                                        // class Foo".
                                        projectInfo.ReplaceCodeBlock(tmpViolationLocation, correctPrefix + " ");
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                    throw new CirCorrectException("Internal error - The element location not found.");
            }

            // Reached when ParentRule is null, the line is null or empty, the regex does not
            // match, or the kind is not recognised.
            return false;
        }

        #endregion
    }
}
