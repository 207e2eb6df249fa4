/*
 * Reports parameters whose names contain a language-specific or universal type name, but only
 * where the parameter's own type matches that name. Any name containing "wchar" is also reported.
 * Check records the matched word in _typeName, and GetCorrect0Name later removes it from the
 * parameter name. AutoCorrectionOptions and CorrectDescription therefore depend on a prior Check
 * that returned true for the same element.
 */
using System;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
    [Serializable]
    [FxCopMapping("Microsoft.Naming", new string[] { "CA1718:AvoidLanguageSpecificTypeNamesInParameters" })]
    [Category("TalreLio.Naming")]
    [ModificationDate("08/18/2009")]
    public class AvoidLanguageSpecificTypeNamesInParameters : TalreLioNamingRuleBase
	{
        private const string TITLE =
            "Avoid language specific type names in parameters";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.Protected | RuleScopes.Internal | RuleScopes.Public;
        // Only parameters are targeted, and Check works through ToParameterInfo.
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Parameter;

        // Assigned only just before Check returns true; GetCorrect0Name reads it to know which
        // word to remove.
        private string _typeName;

        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    // Add correct0Name as first option
                    string correct0Name = GetCorrect0Name();
                    if (correct0Name.Length > 0)
                    {
                        if (_userCorrectOptions.Count > 0)
                            _userCorrectOptions[0] = correct0Name;
                        else
                            _userCorrectOptions.Add(correct0Name);
                    }
                    return base.AutoCorrectionOptions;
                }
                // Without a current element, no options are offered at all, not even the base
                // ones.
                return new string[0];
            }
        }

        public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                IParameterInfo parameterInfo = element.ToParameterInfo();
                if (parameterInfo != null)
                {
                    string paramName = parameterInfo.Name;
                    if (paramName != null)
                    {
                        if (IsExcludedWord(element, paramName))
                            return false;

                        if (parameterInfo.Parent != null)
                        {
                            if (RuleUtilities.HasAttribute(parameterInfo.Parent, "System.Web.Services.WebMethodAttribute", true))
                                return false;
                        }
                        // Used below both to exempt overrides and to detect parameters that belong
                        // to delegate members.
                        IMemberInfo parentMember = parameterInfo.Parent;
                        
                        // wchar and wchar*
                        if (paramName.ToLower(CultureInfo.InvariantCulture).IndexOf("wchar") >= 0)
                        {
                            // The wchar test is a case-insensitive substring search made before
                            // tokenizing and without any type check, so "pwcharBuffer" is caught
                            // whatever its type is, unless the parent member is an override.
                            if (parentMember != null)
                                if (RuleUtilities.IsMemberOverride(parentMember))
                                    return false;
                            _typeName = "wchar";
                            return true;
                        }
                        // Normal
                        string[] tokens = NamingRuleUtilities.TokenizeWord(paramName);
                        // Tokens are tried in order, and the first one that qualifies and matches
                        // the parameter's type decides the outcome.
                        for (int i = 0, n = tokens.Length; i < n; i++)
                        {
                            string token = tokens[i];
                            // A token qualifies if either keyword list accepts it.
                            if (ReservedKeywords.IsLanguageSpecificTypeName(token)
                                || ReservedKeywords.IsUniversalTypeName(token))
                            {
                                // A break here stops the whole token loop, so the parameter is not
                                // reported at all. This happens for a name compared with
                                // StringCaseSensitiveCompare against "object" or "TargetObject"
                                // when the parent member's parent is a delegate.
                                if ((NamingRuleUtilities.StringCaseSensitiveCompare(paramName, "object") || NamingRuleUtilities.StringCaseSensitiveCompare(paramName, "TargetObject")) && 
                                    parentMember != null && parentMember.Parent is IDelegateInfo)
                                    break;
                                
								// Any casing of "connectionstring" is exempt, although it contains
								// a qualifying word.
								if (NamingRuleUtilities.StringCaseInsensitiveCompare(paramName, "connectionstring"))
									break;

                                IReturnTypeInfo returnTypeInfo = parameterInfo.ReturnType;
                                if (returnTypeInfo != null)
                                {
                                    // For example, "longValue" of type System.Int32 yields the
                                    // token "long", which fails TypeMatchesName, so the loop
                                    // continues. With System.Int64, the parameter is reported and
                                    // _typeName becomes "long".
                                    if (TypeMatchesName(token, returnTypeInfo.FullyQualifiedName, IsCharacterArray(returnTypeInfo)))
                                    {
                                        if (parentMember != null)
                                            if (RuleUtilities.IsMemberOverride(parentMember))
                                                return false;

                                        _typeName = token;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Constructor to setup the rule's information
        /// </summary>
        public AvoidLanguageSpecificTypeNamesInParameters()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        public override string ID
        {
            get { return "NA00003"; }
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
                    IParameterInfo parameterInfo = Element.ToParameterInfo();
                    if (parameterInfo != null)
                        return GetNamingRulesViolationDescription(ItemName);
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
                    IParameterInfo parameterInfo = Element.ToParameterInfo();
                    if (parameterInfo != null)
                    {
                        string correctName = GetCorrect0Name();
                        // With a suggestion, fix variant 0 is used and includes the new name; with
                        // none, variant 1 is used and gets only the item name.
                        if (correctName != null && correctName.Length > 0)
                            return GetNamingRulesFixDescription(0, ItemName, correctName);
                        else
                            return GetNamingRulesFixDescription(1, ItemName);
                    }
                }
                return string.Empty;
            }
        }
		#endregion

        #region Private Helper Methods
        // Removes every occurrence of the recorded word from the parameter name, with a
        // case-sensitive match. For example, "stringValue" with "string" gives "Value". A name no
        // longer than the word gets no proposal. A uniqueness adjustment that changes the result
        // turns auto-correction off unless _canCorrect was set explicitly.
        private string GetCorrect0Name()
        {
            string correctName = string.Empty;
            IParameterInfo parameterInfo = Element.ToParameterInfo();
            if (parameterInfo != null)
            {
                string name = parameterInfo.Name;
                if (name.Length > _typeName.Length)
                    correctName = name.Replace(_typeName, string.Empty);
            }
            string result = NamingRuleUtilities.FixForUniqueName(correctName, Element);
            if (!_canCorrectWasChanged && result != correctName)
                _canCorrect = false;
            return result;
        }

        // Compares the word case-insensitively against six known words, each of which demands
        // particular fully qualified type names. "double" accepts System.Single as well as
        // System.Double, and "string" accepts System.String, System.Text.StringBuilder or a
        // character array.
        private static bool TypeMatchesName(string name, string returnTypeName, bool isCharArray)
        {
            if (NamingRuleUtilities.StringCaseInsensitiveCompare("short", name))
            {
                if (!NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.Int16") && 
                    !NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.UInt16"))
                    return false;
            }
            else if (NamingRuleUtilities.StringCaseInsensitiveCompare("long", name))
            {
                if (!NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.Int64") &&
                    !NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.UInt64"))
                    return false;
            }
            else if (NamingRuleUtilities.StringCaseInsensitiveCompare("double", name))
            {
                if (!NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.Single") && 
                    !NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.Double"))
                    return false;
            }
            else if (NamingRuleUtilities.StringCaseInsensitiveCompare("string", name))
            {
                if (!NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.String") && 
                    !NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.Text.StringBuilder") && 
                    !isCharArray)
                    return false;
            }
            else if (NamingRuleUtilities.StringCaseInsensitiveCompare("boolean", name))
            {
                if (!NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.Boolean"))
                    return false;
            }
            else if (NamingRuleUtilities.StringCaseInsensitiveCompare("object", name))
            {
                if (!NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeName, "System.Object"))
                    return false;
            }
            // Any qualifying word outside those six counts as a match whatever the parameter's
            // type is.
            return true;
        }

        private static bool IsCharacterArray(IReturnTypeInfo returnTypeInfo)
        {
            // True only when the return type reports itself as an array and its fully qualified
            // name compares equal to "System.Char".
            return (returnTypeInfo.IsArray && 
                    NamingRuleUtilities.StringCaseInsensitiveCompare(returnTypeInfo.FullyQualifiedName, "System.Char"));
        }
        #endregion
    }
}
