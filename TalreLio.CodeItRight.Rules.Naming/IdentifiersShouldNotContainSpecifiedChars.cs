/*
 * Flags identifiers whose display name contains the configured ForbiddenChar and proposes a
 * replacement name. Check does not report constructors, destructors, operators, indexers,
 * parameters whose parent carries WebMethodAttribute, types named _Default, excluded words, event
 * handlers or overrides. It reports the rest when the character occurs. GetCorrect0Name builds the
 * suggestion from the current Element by splitting on the character and rejoining the pieces.
 * AutoCorrectionOptions places that suggestion in the first option slot and CorrectDescription
 * shows it. Building it can also clear _canCorrect when FixForUniqueName has to change the name.
 */
using System;
using System.Text;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
    /// <summary>
    /// (NA00008) Identifiers Should Not Contain Specified Characters
    /// </summary>
    [Serializable]
    [ModificationDate("01/02/2017")]
    [Category("TalreLio.Naming")]
    [FxCopMapping("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public class IdentifiersShouldNotContainSpecifiedChars : TalreLioNamingRuleBase
    {
        private const string TITLE = "Identifiers should not contain specified characters";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.Types | RuleScopes.Methods | RuleScopes.Properties
            | RuleScopes.Events | RuleScopes.Fields | RuleScopes.Parameters | RuleScopes.Indexers;
        /// <summary>
        /// Targets include HTML, CSS, JavaScript and XmlDoc as well as the code languages; Check
        /// still needs each element to convert to a code element.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.C | RuleTargets.VisualBasic | RuleTargets.VB6 | RuleTargets.Html | RuleTargets.Css | RuleTargets.JavaScript | RuleTargets.XmlDoc;

        /// <summary>
        /// Check reads this through ForbiddenChar and GetCorrect0Name reads it directly, so it
        /// drives both detection and the suggestion.
        /// </summary>
        private char _forbiddenChar;

        #region Configurable Properties

        /// <summary>
        /// Character that should not be present in the identifier.
        /// </summary>
        [System.ComponentModel.Description("Should not contain a character")]
        [ConfigurableProperty]
        public char ForbiddenChar
        {
            get { return _forbiddenChar; }
            set { _forbiddenChar = value; }
        }
        #endregion

        /// <summary>
        /// Gets the array of correction options.
        /// </summary>
        /// <value></value>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Each read recomputes the suggestion and writes it into slot 0 of
                // _userCorrectOptions, replacing an earlier one rather than appending again. An
                // empty suggestion leaves the list unchanged.
                string name0 = GetCorrect0Name();
                if (name0.Length > 0)
                {
                    if (_userCorrectOptions.Count > 0)
                    {
                        _userCorrectOptions[0] = name0;
                    }
                    else
                    {
                        _userCorrectOptions.Add(name0);
                    }
                }
                return base.AutoCorrectionOptions;
            }
        }

        /// <summary>
        /// Checks the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                ICodeElementInfo codeElement = element.ToCodeElementInfo();
                if (codeElement != null)
                {
                    IMethodInfo method = codeElement as IMethodInfo;
                    if (method != null)
                    {
                        // Constructors, destructors, operators and indexers are never reported,
                        // whatever their names contain.
                        if (method.IsConstructor || method.IsDestructor)
                        {
                            return false;
                        }
                    }

                    IOperatorInfo op = codeElement as IOperatorInfo;
                    if (op != null)
                    {
                        return false;
                    }

                    IIndexerInfo indexer = codeElement as IIndexerInfo;
                    if (indexer != null)
                    {
                        return false;
                    }

                    IParameterInfo parameter = codeElement as IParameterInfo;
                    // The parent's attribute is looked up through RuleUtilities.HasAttribute by
                    // its full type name.
                    if (parameter != null && parameter.Parent != null
                        && RuleUtilities.HasAttribute(parameter.Parent, "System.Web.Services.WebMethodAttribute", true))
                    {
                        return false;
                    }

                    string elementName = codeElement.DisplayName;
                    // Only a type named exactly _Default is exempt; a member with that name is
                    // still checked.
                    if (elementName == "_Default" && codeElement is ITypeInfo)
                    {
                        return false;
                    }

                    if (elementName != null && IsExcludedWord(element, elementName))
                    {
                        return false;
                    }

                    // A null elementName is treated as not containing the forbidden character.
                    bool different = elementName != null && elementName.IndexOf(ForbiddenChar) >= 0;
                    if (different)
                    {
                        // Even when the character is present, event handlers and overrides return
                        // false.
                        if (RuleUtilities.IsEventHandler(codeElement))
                        {
                            return false;
                        }
                        if (RuleUtilities.IsMemberOverride(codeElement))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdentifiersShouldNotContainSpecifiedChars"/> class.
        /// </summary>
        public IdentifiersShouldNotContainSpecifiedChars()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #region Properties

        /// <summary>
        /// Gets the rule ID.
        /// </summary>
        public override string ID
        {
            get { return "NA00008"; }
        }

        /// <summary>
        /// Gets available rule targets.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }


        /// <summary>
        /// Gets the rule violation description.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                // Both descriptions stay empty unless Element converts to a code element.
                if (Element != null)
                {
                    ICodeElementInfo codeElement = Element.ToCodeElementInfo();
                    if (codeElement != null)
                    {
                        return GetNamingRulesViolationDescription(ItemName, ForbiddenChar.ToString());
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the rule correct description.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    ICodeElementInfo codeElement = Element.ToCodeElementInfo();
                    if (codeElement != null)
                    {
                        // Reading this runs GetCorrect0Name again, so it can also switch
                        // _canCorrect off.
                        return GetNamingRulesFixDescription(ItemName, GetCorrect0Name());
                    }
                }

                return string.Empty;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Splits Element's DisplayName on the forbidden character and drops empty pieces left by
        /// leading, trailing or doubled characters. A piece at index 0 is kept as it is unless
        /// IsUpperCased reports it upper-cased; every other piece goes through GetPascalCased.
        /// Example with '_': "_count" splits into "" and "count", so only "count" remains and it is
        /// PascalCased. "get_value" keeps "get" and appends the PascalCased "value".
        /// </summary>
        private string GetCorrect0Name()
        {
            string correct0Name = string.Empty;
            if (Element != null)
            {
                ICodeElementInfo codeElement = Element.ToCodeElementInfo();
                if (codeElement != null)
                {
                    string name = codeElement.DisplayName;
                    // Names of one character or none are not split, so no pieces are appended.
                    if (name.Length > 1)
                    {
                        string[] nameList = name.Split(_forbiddenChar);
                        if (nameList != null)
                        {
                            int length = nameList.Length;
                            StringBuilder builder = new StringBuilder();
                            for (int i = 0; i < length; i++)
                            {
                                string namePart = nameList[i];
                                if (namePart.Length > 0)
                                {
                                    if (i == 0)
                                    {
                                        if (!string.IsNullOrEmpty(namePart) && !NamingRuleUtilities.IsUpperCased(namePart))
                                        {
                                            // Inside this branch i is 0, so the ternary always
                                            // appends the piece unchanged.
                                            builder.Append(i == 0 ? namePart
                                                : NamingRuleUtilities.GetPascalCased(codeElement, namePart));
                                        }
                                        else
                                        {
                                            builder.Append(NamingRuleUtilities.GetPascalCased(codeElement, namePart));
                                        }
                                    }
                                    else
                                    {
                                        builder.Append(NamingRuleUtilities.GetPascalCased(codeElement, namePart));
                                    }
                                }
                            }
                            correct0Name = builder.ToString();
                        }
                    }
                }
            }

            // If FixForUniqueName changed the candidate and _canCorrectWasChanged is not set,
            // automatic correction is switched off by clearing _canCorrect.
            string finalName = NamingRuleUtilities.FixForUniqueName(correct0Name, Element);
            if (!_canCorrectWasChanged && finalName != correct0Name)
            {
                _canCorrect = false;
            }
            return finalName;
        }
        #endregion
    }
}
