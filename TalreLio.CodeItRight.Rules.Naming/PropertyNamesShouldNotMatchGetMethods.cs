/*
 * Flags a property when its declaring type also has a method named "Get" plus the property name,
 * compared ordinally and case-sensitively, and the two are either both static or both instance
 * members. Excluded words, properties that RuleUtilities.IsMemberOverride reports as overrides,
 * and properties whose parent is not an ITypeMembersInfo are not reported. Nothing is kept between
 * Check and the description getters, which build their text from ItemName alone.
 */
using System;

using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Naming
{
    /// <summary>
    /// This rule corresponds exactly to FxCop one having the Identifier CA1721: PropertyNamesShouldNotMatchGetMethods
    /// </summary>
    [Serializable]
    [FxCopMapping("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
    [ModificationDate("12/30/2009")]
    [Category("TalreLio.Naming")]
    public class PropertyNamesShouldNotMatchGetMethods : TalreLioNamingRuleBase
    {
        private const string TITLE = "Property names should not match get methods";
        private const TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel SEVERITY = TalreLio.CodeItRight.Sdk.Core.Rules.SeverityLevel.Warning;
        private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes SCOPES = (TalreLio.CodeItRight.Sdk.Core.Rules.RuleScopes)1417215;
        /// <summary>
        /// Only properties are handed to this rule.
        /// </summary>
        private const TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets AVAILABLE_TARGETS = RuleTargets.Property;

        public PropertyNamesShouldNotMatchGetMethods()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = this.AvailableTargets;
            this.Scopes = SCOPES;
        }

        public override string ID
        {
            get { return "NA00012"; }
        }

        #region Check element
        public override bool Check(IElementInfo element)
        {
            if (element != null)
            {
                IPropertyInfo propertyInfo = element.ToPropertyInfo();

                if (propertyInfo != null)
                {                   
                    // Only a parent that can list its methods is searched; for any other parent
                    // Check returns false.
                    ITypeMembersInfo parentInfo = propertyInfo.Parent as ITypeMembersInfo;
                    if (parentInfo != null)
                    {
                        string propertyName = propertyInfo.Name;
                        if (propertyName != null && this.IsExcludedWord(element, propertyName))
                            return false;

                        // An override is skipped before any methods are scanned, so its name is
                        // never compared.
                        if (RuleUtilities.IsMemberOverride(propertyInfo))
                            return false;

                        // For a property Name this gives 'GetName'. A method 'getName' does not
                        // match, because the comparison below is ordinal and case-sensitive.
                        string getMethodName = "Get" + propertyName;

                        IMemberInfo[] parentMethodInfos = parentInfo.GetMethods();
                        if (parentMethodInfos != null)
                        {
                            for (int i = 0, len = parentMethodInfos.Length; i < len; i++)
                            {
                                // GetMethods yields IMemberInfo entries, and entries that are not
                                // IMethodInfo are skipped.
                                IMethodInfo parentMethodInfo = parentMethodInfos[i] as IMethodInfo;
                                if (parentMethodInfo != null)
                                {
                                    string methodName = parentMethodInfo.Name;
                                    if (methodName.Equals(getMethodName, StringComparison.Ordinal))
                                    {
                                        // The two must agree on being static. A static Name with
                                        // an instance GetName is not flagged, and neither is the
                                        // reverse. The first method that agrees returns true, so
                                        // later overloads are not examined.
                                        if((parentMethodInfo.IsStatic && propertyInfo.IsStatic) ||
                                           (!parentMethodInfo.IsStatic && !propertyInfo.IsStatic))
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
        #endregion Check element

        #region Available targets
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }
        #endregion Available targets

        #region ViolationDescription

        public override string ViolationDescription
        {
            get
            {
                if (this.Element != null)
                {
                    ICodeElementInfo elementInfo = this.Element.ToCodeElementInfo();
                    if (elementInfo != null)
                    {
                        // The message needs only the property's name, since the matching method's
                        // name follows from it.
                        return this.GetNamingRulesViolationDescription(this.ItemName);
                    }

                }
                return string.Empty;
            }
        }

        #endregion ViolationDescription

        #region CorrectDescription

        public override string CorrectDescription
        {
            get
            {
                if (this.Element != null)
                {
                    ICodeElementInfo elementInfo = this.Element.ToCodeElementInfo();
                    if (elementInfo != null)
                    {
                        return this.GetNamingRulesFixDescription(this.ItemName);
                    }
                }
                return string.Empty;
            }
        }

        #endregion CorrectDescription  
    }
}
