/*
 * A configurable rule that reports types and delegates whose names end with SuffixToCheck. When
 * MustImplement is set, a name with the suffix is accepted if the type's IsAssignableFrom returns
 * true for any of the listed type names. The suggested fix removes the suffix from the name and is
 * shared by AutoCorrectionOptions and CorrectDescription.
 */
using System;

using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Rules.Naming
{
    /// <summary>
    /// Rule:
    /// *	Do not use suffix “Attribute” for attribute type names, will Eliminate Warning CA1711
    /// *	Do not use suffix “Collection” for classes that do not implement System.Collections.Ienumerable, will Eliminate Warning CA1711
    /// *	Do not use suffix “EventHandler” for delegate types that are not an event handler, will Eliminate Warning CA1711
    /// *	Do not use suffix “Exception” for types that do not implement System.Exception, will Eliminate Warning CA1711
    /// </summary>
    [Serializable]
    [Category("TalreLio.Naming")]
    [ModificationDate("12/30/2008")]
    [FxCopMapping("Microsoft.Naming", new string[] { "CA1711:IdentifiersShouldNotHaveIncorrectSuffix" })]
    public class AvoidCertainSuffixesForDerivedTypes : TalreLioNamingRuleBase
    {
        private const string TITLE =
            "Derived types should not have suffix";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        // Private is not among the scope flags, so only protected, internal and public types are
        // in scope.
        private const RuleScopes SCOPES = RuleScopes.Protected | RuleScopes.Internal | RuleScopes.Public;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class | RuleTargets.Delegate | RuleTargets.Interface | RuleTargets.Structure;

        private string _suffixToCheck;
        [System.ComponentModel.Description("Certain Suffix to be checked"), ConfigurableProperty]
        public string SuffixToCheck
        {
            get { return _suffixToCheck; }
            set { _suffixToCheck = value; }
        }

        // A comma- or semicolon-separated list of type names; entries are trimmed before use.
        // Empty means any name with the suffix is a violation.
        private string _mustImplement = string.Empty;

        [ConfigurableProperty]
        [System.ComponentModel.Description("Type should implement at least one of specified types")]
        public string MustImplement
        {
            get { return _mustImplement; }
            set { _mustImplement = value; }
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Add correct0Name as first option
                string correct0Name = GetCorrect0Name();
                if (correct0Name.Length > 0)
                {
                    // Slot 0 always carries the generated name and is replaced on each read.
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
        public AvoidCertainSuffixesForDerivedTypes()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        public override string ID
        {
            get { return "NA00002"; }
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
                    // The template's placeholders receive, in order, the fully qualified name, the
                    // MustImplement list and the suffix.
                    if (codeElement != null)
                        return GetNamingRulesViolationDescription(ItemFullyQualifiedName,
                            _mustImplement, _suffixToCheck);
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
                        return GetNamingRulesFixDescription(ItemFullyQualifiedName, GetCorrect0Name());
                }
                return string.Empty;
			}
		}
		#endregion

        #region Private Helper Methods
        // Removes as many trailing characters as the suffix is long from the element's Name,
        // without checking again that the suffix is present. For example, "OrderCollection" with
        // "Collection" gives "Order". If the suffix is as long as the name or longer, the proposal
        // stays empty. A uniqueness adjustment that alters the result turns auto-correction off
        // unless _canCorrect was set explicitly.
        private string GetCorrect0Name()
        {
            string correctName = string.Empty;
            if (Element != null)
            {
                ICodeElementInfo codeElement = Element.ToCodeElementInfo();
                if (codeElement != null)
                {
                    // Name is used here, while Check tests DisplayName.
                    string name = codeElement.Name;
                    if (SuffixToCheck != null && SuffixToCheck.Length > 0 && 
                        SuffixToCheck.Length < name.Length)
                        correctName = name.Substring(0, name.Length - SuffixToCheck.Length);
                }
            }
            string result = NamingRuleUtilities.FixForUniqueName(correctName, Element);
            if (!_canCorrectWasChanged && result != correctName)
                _canCorrect = false;
            return result;
        }
        #endregion

        /// <summary>
        /// Check the given element against the rule.  If the element is not of the needed
        /// type simply return false, otherwise apply the appropriate check.
        /// </summary>
        /// <param name="element">Element to be checked</param>
        /// <returns>True, there is a violation of the rule; False, no violation</returns>
        public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                ICodeElementInfo codeElement = element.ToCodeElementInfo();
                if (codeElement != null)
                {
                    string name = codeElement.DisplayName;
                    if (name != null && IsExcludedWord(element, name))
                        return false;
                    
                    // With no suffix configured, the rule never reports anything.
                    if (SuffixToCheck != null && SuffixToCheck.Length > 0)
                    {
                        if (NamingRuleUtilities.HasSuffix(name, SuffixToCheck))
                        {
                            if (MustImplement != null && MustImplement.Length > 0)
                            {
                                ITypeInfo typeInfo = codeElement.ToTypeInfo();
                                // An element that cannot be viewed as a type falls through to no
                                // violation, even though it has the suffix.
                                if (typeInfo != null)
                                {
                                    string[] interfaces = MustImplement.Split(',', ';');
                                    if (interfaces != null)
                                    {
                                        for (int i = 0, n = interfaces.Length; i < n; i++)
                                        {
                                            string interfaceName = interfaces[i].Trim();
                                            // The first listed name accepted by IsAssignableFrom
                                            // clears the element.
                                            if (typeInfo.IsAssignableFrom(interfaceName))
                                                return false;
                                        }
                                        // The suffix is present and none of the listed types
                                        // matched, so this is a violation.
                                        return true;
                                    }
                                }
                            }
                            else
                                return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
