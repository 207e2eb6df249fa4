using System;
using System.Text;
using System.Text.RegularExpressions;
using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.NamingRules
{
    /// <summary>
    /// Represents the SA1305FieldNamesMustNotUseHungarianNotation StyleCop correction.
    /// </summary>
    [Serializable]
    public sealed class SA1305FieldNamesMustNotUseHungarianNotation : NamingRulesCorrectBase
    {
        #region Constants

        /// <summary>
        /// The only option, so Correct does not use correctionOptionIndex.
        /// </summary>
        private const string RemovePrefixCorrectionOption =
            "Remove the Hungarian notation from the field or variable name";

        private const string CorrectionDescription =
            "Remove the Hungarian notation from the field or variable name.";

        #endregion

        #region Fields

        /// <summary>
        /// Defines the violation regular expression pattern.
        /// </summary>
        private static readonly Regex _violationRegex =
            new Regex(
                "The variable name '(?<var>[^']+)' begins with a prefix that looks like Hungarian notation.",
                RegexOptions.Compiled);

        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="SA1305FieldNamesMustNotUseHungarianNotation"/> class.
        /// </summary>
        /// <param name="parentRule">The parent rule.</param>
        public SA1305FieldNamesMustNotUseHungarianNotation(ViolationRule parentRule)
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
                return new[]
                {
                    RemovePrefixCorrectionOption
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
                ParentRule.ResolveElementLocation(out projectInfo, out violationLocation);

                if (projectInfo != null)
                {
                    var tmpViolationLocation = (IRegionInfo) violationLocation.Clone();

                    string lineText = projectInfo.GetLineText(tmpViolationLocation);

                    if (lineText != null)
                    {
                        if (lineText.Length > 0)
                        {
                            // violation message
                            Match m = _violationRegex.Match(ParentRule.Name);
                            if (m != null)
                            {
                                if (m.Success)
                                {
                                    // try to get the field name where the violation occurred
                                    string violatedName = m.Groups["var"].Value;
                                    if (violatedName != null)
                                    {
                                        if (violatedName.Length > 0)
                                        {
                                            // search for the field index
                                            int invalidIndex = lineText.IndexOf(violatedName);
                                            if (invalidIndex > 0)
                                            {
                                                // get the language on the fly
                                                IProjectFile projectFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(projectInfo);

                                                // violation relevant line/column points to the hungarian notation start
                                                tmpViolationLocation.StartColumn = invalidIndex + 1;
                                                // find the CodeObjectModel object which violated this rule

                                                var parserService =
                                                    (IParserService)
                                                    ServiceManager.Services.GetService(typeof (IParserService));

                                                // A field resolves directly; inside a method the
                                                // cursor yields the routine, so its local constants
                                                // and then its variables are searched at the same
                                                // position.
                                                object codeMember = parserService.GetObjectFromCursorPosition(
                                                    projectFile,
                                                    tmpViolationLocation.StartLine,
                                                    tmpViolationLocation.StartColumn);

                                                if (codeMember != null)
                                                {
                                                    ICodeElementInfo codeElement = null;

                                                    var field = codeMember as IField;
                                                    if (field != null)
                                                    {
                                                        // Constants are searched before variables, so a
                                                        // constant wins if both report the same position.
                                                        codeElement = TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetCodeElement(field);
                                                    }
                                                    else
                                                    {
                                                        var routine = codeMember as IRoutine;
                                                        if (routine != null)
                                                        {
                                                            ILocalConstant lconst =
                                                                routine.Constants.SearchByLineAndColumn(
                                                                    tmpViolationLocation.StartLine,
                                                                    tmpViolationLocation.StartColumn);

                                                            if (lconst != null)
                                                            {
                                                                codeElement = TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetCodeElement(lconst);
                                                            }
                                                            else
                                                            {
                                                                IVariable lvariable =
                                                                    routine.Variables.SearchByLineAndColumn(
                                                                        tmpViolationLocation.StartLine,
                                                                        tmpViolationLocation.StartColumn);

                                                                if (lvariable != null)
                                                                {
                                                                    codeElement = TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetCodeElement(lvariable);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (codeElement != null)
                                                    {
                                                        // update the variable name
                                                        codeElement.Rename(GetCorrectName(codeElement, violatedName));
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                    throw new CirCorrectException("Internal error - The element location not found.");
            }

            return false;
        }

        /// <summary>
        /// Returns the element name without the hungarian prefix.
        /// </summary>
        /// <param name="element">The element to convert.</param>
        /// <param name="hungarianName">The complete element name.</param>
        /// <returns>The corrected element name without hungarian prefix.</returns>
        private string GetCorrectName(ICodeElementInfo element, string hungarianName)
        {
            // just remove the prefix
            string[] tmpArr = Regex.Split(hungarianName, "(?<!^)(?=[A-Z])");

            if (tmpArr != null)
            {
                // A name with one segment, such as "count", has no prefix to drop and is returned
                // unchanged.
                if (tmpArr.Length > 1)
                {
                    var sb = new StringBuilder(tmpArr[1]);

                    // toggle the first letter
                    sb[0] = char.ToLower(sb[0]);
                    tmpArr[1] = sb.ToString();

                    // rebuild the element name
                    var correctName = string.Join(string.Empty, tmpArr, 1, tmpArr.Length - 1);

                    return correctName;
                }
            }

            return hungarianName;
        }

        #endregion
    }
}
