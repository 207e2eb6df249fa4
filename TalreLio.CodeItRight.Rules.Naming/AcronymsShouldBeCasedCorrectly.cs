/*
 * A configurable naming rule that flags code element names whose acronyms are cased wrongly, in
 * one of two modes chosen by Acronym. LongName mode counts runs of capital letters inside each
 * name token, and ShortName mode delegates each token to NamingRuleUtilities.ValidateShortAcronym.
 * Check first skips elements the rule does not judge, then runs the selected checker, then drops
 * hits on event handlers and overrides. The checker stores the offending token in _invalidAcronym,
 * which ViolationDescription later formats, so a description reflects the last Check on this
 * instance. GetCorrect0Name builds a recased suggestion that feeds both AutoCorrectionOptions and
 * CorrectDescription.
 */
using System;
using System.Collections;

using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
    /// <summary>
    /// Covers two FxCop checks in one class: the same rule runs as the long-acronym or the
    /// short-acronym check depending on the configured Acronym value.
    /// </summary>
    [Serializable]
    [FxCopMapping("Microsoft.Naming", new string[] { "CA1705:LongAcronymsShouldBePascalCased", 
                                                    "CA1706:ShortAcronymsShouldBeUppercase" })]
    [Category("TalreLio.Naming")]
    [ModificationDate("08/18/2009")]
    public class AcronymsShouldBeCasedCorrectly : TalreLioNamingRuleBase
    {
        private const string TITLE =
            "Acronyms should be cased correctly";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        // Private is not among the scope flags, so only protected, internal and public elements
        // are in scope.
        private const RuleScopes SCOPES = RuleScopes.Protected | RuleScopes.Internal | RuleScopes.Public;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class | RuleTargets.Delegate | RuleTargets.Enum | RuleTargets.Field |
            RuleTargets.Interface | RuleTargets.Method | RuleTargets.Namespace | RuleTargets.Parameter | RuleTargets.Property | RuleTargets.Structure;
        // Holds the token found by the last failing check; candidates that are excluded or equal
        // to the whole name reset it to empty.
        private string _invalidAcronym = string.Empty;

        private WordAcronym _acronym;
        [System.ComponentModel.Description("Type of acronym used"), ConfigurableProperty]
        public WordAcronym Acronym
        {
            get { return _acronym; }
            set { _acronym = value; }
        }

        private string _exceptionList;
        // Used as a set of excluded acronyms: keys are trimmed entries, values are null, and
        // lookups are case-sensitive string matches.
        private Hashtable _excludedHash = new Hashtable();
        [System.ComponentModel.Description("A comma-separated list of the acronyms excluded from analysis"), ConfigurableProperty]
        public string ExceptionList
        {
            get { return _exceptionList; }
            set
            {
                // The raw text is kept only for the getter; both checkers consult the hash built
                // below, not this string.
                _exceptionList = value;
                // Rebuild hash each time list is set
                if (_exceptionList != null && _exceptionList.Length > 0)
                {
                    // clear hash
                    _excludedHash.Clear();
                    // add rules acronyms
                    string[] acronyms = _exceptionList.Split(',', ';');
                    // Entries are split on commas or semicolons and trimmed, so "IO, XML"
                    // stores "XML" without the leading space.
                    if (acronyms != null)
                        for(int i = 0, n = acronyms.Length; i < n; i++)
                            if (!_excludedHash.ContainsKey(acronyms[i].Trim()))
                                _excludedHash.Add(acronyms[i].Trim(), null);
                }
            }
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Add correct0Name as first option
                string correct0Name = GetCorrect0Name();
                // An empty suggestion leaves any user-supplied options untouched.
                if (correct0Name.Length > 0)
                {
                    // Slot 0 is reserved for the generated name and overwritten on every read, so
                    // it follows whichever Element is current.
                    if (_userCorrectOptions.Count > 0)
                        _userCorrectOptions[0] = correct0Name;
                    else
                        _userCorrectOptions.Add(correct0Name);
                }
                return base.AutoCorrectionOptions;
            }
        }

        /// <summary>
        /// Constructor to setup the rule's information
        /// </summary>
        public AcronymsShouldBeCasedCorrectly()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        public override string ID
        {
            get { return "NA00001"; }
        }
		
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}
		
		#region Descriptions
		public override string ViolationDescription
		{
            get 
            {
                if (Element != null)
                {
                    ICodeElementInfo codeElement = Element.ToCodeElementInfo();
                    if (codeElement != null)
                    {
                        string caseName = string.Empty;
                        string errorString = string.Empty;

                        // Any Acronym value other than the two handled cases leaves both strings
                        // empty, and the template is still formatted.
                        switch (Acronym)
                        {
                            case WordAcronym.LongName:
                                errorString = "long (with three or more letters)";
                                caseName = "pascal";
                                break;
                            case WordAcronym.ShortName:
                                caseName = "upper";
                                errorString = "short (with two letters)";
                                break;
                        }

                        // Variant 0 of the violation template is filled with, in order, the item
                        // name, the offending acronym, the size wording and the case wording.
                        return GetNamingRulesViolationDescription(0, 
                            ItemName,
                            _invalidAcronym,
                            errorString,
                            caseName);
                    }
                }
                return string.Empty;
            }
        }

		public override string CorrectDescription
		{
            get
            {
                if (Element != null)
                {
                    ICodeElementInfo codeElement = Element.ToCodeElementInfo();
                    if (codeElement != null)
                        return GetNamingRulesFixDescription(ItemName, GetCorrect0Name());
                }
                return string.Empty;
            }
        }
		#endregion

        #region Private Helper Methods
        // Scans each token for runs of consecutive capitals; a digit or lowercase letter ends a
        // run. A run of four or more that stops before the end of the token flags that token, and
        // so does a run of three or more that reaches the end. For example, the token "ABCDe" is
        // flagged when 'e' arrives with a count of 4, "ABCd" is not flagged, and "ABC" is flagged
        // at the end because 3 > 2.
        private bool IsLongAcronymIncorrect(ICodeElementInfo codeElement)
        {
            string[] tokens = NamingRuleUtilities.TokenizeWord(codeElement.DisplayName);
            if (tokens != null)
            {
                for (int i = 0, n = tokens.Length; i < n; i++)
                {
                    int uppercaseCount = 0;
                    string token = tokens[i];

                    for (int j = 0, m = token.Length; j < m; j++)
                    {
                        if (char.IsUpper(token[j]))
                            uppercaseCount += 1;
                        else
                        {
                            // The exclusion test uses the whole token, not just the run of
                            // capitals, so "XMLData" must be listed as such to be skipped.
                            if (uppercaseCount > 3)
                            {
                                _invalidAcronym = token;
                                if (!_excludedHash.ContainsKey(_invalidAcronym))
                                {
                                    // A token equal to the entire display name is never reported,
                                    // so a name made of a single acronym passes.
                                    if (codeElement.DisplayName != _invalidAcronym)
                                        return true;
                                    else
                                        _invalidAcronym = string.Empty;
                                }
                                else
                                    _invalidAcronym = string.Empty;
                            }
                            // Resetting here means each run is judged on its own, so "ABcDE"
                            // counts 2 and then 2.
                            uppercaseCount = 0;
                        }
                    }
                    // A run still open when the token ends uses the lower threshold of three
                    // capitals.
                    if (uppercaseCount > 2)
                    {
                        _invalidAcronym = token;
                        if (!_excludedHash.ContainsKey(_invalidAcronym))
                        {
                            if (codeElement.DisplayName != _invalidAcronym)
                                return true;
                            else
                                _invalidAcronym = string.Empty;
                        }
                        else
                            _invalidAcronym = string.Empty;
                    }
                }
            }
            return false;
        }

        // A camel-cased name is recased with GetCamelCased, a pascal or upper-cased name with
        // GetPascalCased, and any other name gets no suggestion. The result is then made unique;
        // if that changes it and _canCorrect was not set explicitly, auto-correction is switched
        // off for this element.
        private string GetCorrect0Name()
        {
            string correctName = string.Empty;
            if (Element != null)
            {
                ICodeElementInfo codeElement = Element.ToCodeElementInfo();
                if (codeElement != null)
                {
                    string name = codeElement.DisplayName;
                    if (NamingRuleUtilities.IsCamelCased(name))
                        correctName = NamingRuleUtilities.GetCamelCased(codeElement, name);
                    else if (NamingRuleUtilities.IsPascalCased(name) || NamingRuleUtilities.IsUpperCased(name))
                        correctName = NamingRuleUtilities.GetPascalCased(codeElement, name);
                }
            }
            string result = NamingRuleUtilities.FixForUniqueName(correctName, Element);
            if (!_canCorrectWasChanged && result != correctName)
                _canCorrect = false;
            return result;
        }

        // If the whole name is camel-cased, its first token is skipped because it starts lowercase
        // by design. Every other token is checked against the exclusion set, and the first failing
        // token that is not the entire name is recorded.
        private bool IsShortAcronymIncorrect(ICodeElementInfo codeElement)
        {
            string name = codeElement.DisplayName;
            bool isFirstCamel = NamingRuleUtilities.IsCamelCased(name);
            string[] tokens = NamingRuleUtilities.TokenizeWord(name);
            if (tokens != null)
            {
                for (int i = 0, n = tokens.Length; i < n; i++)
                {
                    string token = tokens[i];
                    if (!isFirstCamel || i != 0)
                    {
                        if (!NamingRuleUtilities.ValidateShortAcronym(codeElement, token, _excludedHash))
                        {
                            if(codeElement.DisplayName != token)
                            {
                                _invalidAcronym = token;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        // Rejects elements in this order: non-public fields, constructors and destructors,
        // parameters of members marked WebMethodAttribute, and excluded words. Only after that
        // does it run the mode-specific check.
        public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                ICodeElementInfo codeElement = element.ToCodeElementInfo();
                if (codeElement != null)
                {
                    if (RuleUtilities.IsNonPublicField(codeElement))
                        return false;

                    IMethodInfo methodElement = codeElement as IMethodInfo;
                    if (methodElement != null)
                    {
                        if (methodElement.IsConstructor || methodElement.IsDestructor)
                            return false;
                    }

                    IParameterInfo parameterInfo = codeElement as IParameterInfo;
                    if (parameterInfo != null)
                    {
                        if (parameterInfo.Parent != null)
                        {
                            // The lookup is made on the parameter's parent member, not on the
                            // parameter itself.
                            if (RuleUtilities.HasAttribute(parameterInfo.Parent, "System.Web.Services.WebMethodAttribute", true))
                                return false;
                        }
                    }

                    string name = codeElement.DisplayName;
                    if (name != null && IsExcludedWord(element, name))
                        return false;
                    
                    bool incorrect = false;

                    switch (Acronym)
                    {
                        case WordAcronym.LongName:
                            incorrect = IsLongAcronymIncorrect(codeElement);
                            break;
                        case WordAcronym.ShortName:
                            incorrect = IsShortAcronymIncorrect(codeElement);
                            break;
                    }
                    
                    if (incorrect)
                    {
                        // These exemptions come after detection, so _invalidAcronym can hold a
                        // token even when Check returns false.
                        if (RuleUtilities.IsEventHandler(codeElement))
                            return false;
                        if (RuleUtilities.IsMemberOverride(codeElement))
                            return false;

                        return true;
                    }
                }
            }
            return false;
        }
    }
}
