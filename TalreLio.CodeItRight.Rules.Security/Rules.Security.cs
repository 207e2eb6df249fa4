/*
 * Flags structures that carry Demand or LinkDemand security, either declared on the struct or a
 * constructor, or applied imperatively inside a constructor. Check tests the struct's own
 * attributes first. It then walks the constructors in the order GetMembers returns them and stops
 * at the first hit, recording which of three correction cases applies and the attributes involved.
 * AutoCorrectionOptions, CorrectDescription and Correct read that recorded state, so they depend
 * on Check having run for the current element. Correction index 0 calls Comment on each stored
 * attribute; the imperative case is reported for manual handling only.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
    /// <summary>
    /// Rule SE00017 targets structures at warning level, at project or assembly scope.
    /// </summary>
    [Serializable]
    [CategoryAttribute("TalreLio.Security")]
    [FxCopMapping("Microsoft.Security", new string[] { "CA2108:ReviewDeclarativeSecurityOnValueTypes" })]
    [ModificationDate("10/08/2008")]
    public class ReviewDeclarativeSecurityOnValueTypes : TalreLioSecurityRuleBase
    {
        private const string TITLE = "Review declarative security on value types";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.Project | RuleScopes.Assembly;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Structure;

        // The case chosen by Check; until Check assigns it, it holds the enum's zero value,
        // RemoveAttributesFromStruct.
        private CorrectOptions _options;
        // Demand/LinkDemand attributes taken from the struct itself or from the first matching
        // constructor.
        private IAttributeInfo[] _attributes;

        // The first two cases have attributes that Correct_0 can comment out. The third means the
        // demand is imperative, in the constructor's code, so no automatic option is offered.
        private enum CorrectOptions
        {
            RemoveAttributesFromStruct,
            RemoveAttributesFromConstructor,
            RemoveAttributesFromConstructorManually
        }

        // Each case returns a single option. The two attribute cases also mark the rule
        // correctable, and the manual case turns that flag off. In the struct text, {1} is the
        // attribute text and {0} the struct name, e.g. "Remove <attributes> attribute(s) from the
        // 'Point' structure".
        public override string[] AutoCorrectionOptions              {
                                                                        get
                                                                        {
                                                                            if (Element != null)
                                                                            {
                                                                                IStructInfo structInfo = Element as IStructInfo;

                                                                                if (structInfo != null)
                                                                                {
                                                                                    CorrectOptions options = this._options;

                                                                                    switch (options)
                                                                                    {
                                                                                        case CorrectOptions.RemoveAttributesFromStruct:
                                                                                            // Without stored attributes, break and return no
                                                                                            // option instead of one Correct_0 could not carry
                                                                                            // out.
                                                                                            if (this._attributes != null)
                                                                                            {
                                                                                                _canCorrect = true;
                                                                                                return
                                                                                                    new string[]
                                                                                                        {
                                                                                                            string.Format(CultureInfo.InvariantCulture, "Remove {1} attribute(s) from the '{0}' structure", 
                                                                                                                structInfo.DisplayName,
                                                                                                                SecurityRuleUtilities.GetAttributesText(this._attributes))
                                                                                                        };
                                                                                            }
                                                                                            break;

                                                                                        // The constructor text does not name the
                                                                                        // constructor; Check has already set it as the
                                                                                        // displayed element.
                                                                                        case CorrectOptions.RemoveAttributesFromConstructor:
                                                                                            if (this._attributes != null)
                                                                                            {
                                                                                                _canCorrect = true;
                                                                                                return
                                                                                                    new string[]
                                                                                                        {
                                                                                                            string.Format(CultureInfo.InvariantCulture, "Remove {0} attribute(s) from the constructor", 
                                                                                                                SecurityRuleUtilities.GetAttributesText(this._attributes))
                                                                                                        };
                                                                                            }
                                                                                            break;

                                                                                        // Correction is switched off, and the option only
                                                                                        // points to fix description 2.
                                                                                        case CorrectOptions.RemoveAttributesFromConstructorManually:
                                                                                        {
                                                                                            _canCorrect = false;
                                                                                            return new string[] { "see description..." };
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }

                                                                            return new string[0];
                                                                        }
                                                                    }

        // Returns true at the first match among three cases: a struct-level declarative demand
        // with attributes found, a constructor declarative demand with attributes found, or a
        // constructor imperative demand. A struct whose HasSecurityAction test passes but yields
        // no attributes continues on to the constructor checks.
        public override bool Check(IElementInfo element)
        {
            IStructInfo structInfo = element as IStructInfo; 
            
            if (structInfo != null)
            {
                // Assume the case is correctable; only the imperative-constructor case below
                // resets this to false.
                _canCorrect = true;

                if (SecurityRuleUtilities.HasSecurityAction(structInfo, SecurityAction.Demand, SecurityAction.LinkDemand))
                {
                    IAttributeInfo[] actionAttributes = 
                        SecurityRuleUtilities.GetSecurityActionAttributes(structInfo, SecurityAction.Demand, SecurityAction.LinkDemand);

                    if (actionAttributes != null &&
                        actionAttributes.Length > 0)
                    {
                        this._options = CorrectOptions.RemoveAttributesFromStruct;
                        this._attributes = actionAttributes;
                        return true;
                    }
                }

                // Null when the struct's own members include no constructor; Check then returns
                // false.
                IMethodInfo[] constructors = GetConstructors(structInfo);

                if (constructors != null)
                {
                    foreach (IMethodInfo constructorInfo in constructors)
                    {
                        if (constructorInfo != null)
                        {
                            // Demand and LinkDemand are tested separately against the
                            // constructor's security attributes, and the constructor's
                            // CaseSensitive setting is passed in each time.
                            if (SecurityRuleUtilities.HasSecurityAction(SecurityRuleUtilities.GetSecurityAttributes(constructorInfo), 
                                SecurityAction.Demand, constructorInfo.CaseSensitive) ||
                                SecurityRuleUtilities.HasSecurityAction(SecurityRuleUtilities.GetSecurityAttributes(constructorInfo),
                                SecurityAction.LinkDemand, constructorInfo.CaseSensitive))
                            {
                                // If the declarative test passes but no attributes come back, the
                                // loop moves on to the next constructor without trying the
                                // imperative test for this one.
                                IAttributeInfo[] actionAttributes =
                                    SecurityRuleUtilities.GetSecurityActionAttributes(
                                        constructorInfo, SecurityAction.Demand, SecurityAction.LinkDemand);

                                if (actionAttributes != null &&
                                    actionAttributes.Length > 0)
                                {
                                    this._options = CorrectOptions.RemoveAttributesFromConstructor;
                                    this._attributes = actionAttributes;
                                    // Marks the constructor as the displayed element; the
                                    // attributes Correct_0 needs are already stored above.
                                    SetDisplayedElement(constructorInfo);
                                    return true;
                                }
                            }
                            else if (SecurityRuleUtilities.HasImperativeSecurityAction(constructorInfo, SecurityAction.Demand) ||
                                SecurityRuleUtilities.HasImperativeSecurityAction(constructorInfo, SecurityAction.LinkDemand))
                    {
                                // An imperative demand sits in the constructor body, so there is
                                // nothing to comment out; only fix description 2 is offered.
                                this._options = CorrectOptions.RemoveAttributesFromConstructorManually;
                                this._canCorrect = false;
                                SetDisplayedElement(constructorInfo);
                                return true;
                    }
                }
            }
            }
            }

            return false;
        }

        // Calls Comment on each stored attribute, whether it came from the struct or a
        // constructor. Returns false if Element is not a struct or nothing was stored.
        private bool Correct_0(IElementInfo elementInfo)
        {
            IStructInfo structInfo = elementInfo as IStructInfo; 
            
            if (structInfo != null && this._attributes != null)
            {
                for (int i = 0; i < this._attributes.Length; i++)
                {
                    this._attributes[i].Comment();
                }

                return true;
            }

            return false;
        }

        // Targets comes from the AvailableTargets override, so the rule applies only to
        // structures.
        public ReviewDeclarativeSecurityOnValueTypes()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        public override string ID
        {
            get { return "SE00017"; }
        }
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }
        // Passes the struct's display name to the shared violation text; returns empty for any
        // other element.
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    IStructInfo structInfo = Element as IStructInfo;

                    if (structInfo != null)
                    {
                        return GetSecurityRulesViolationDescription(structInfo.DisplayName);
                    }
                }

                return string.Empty;
            }
        }
        // Fix descriptions 0, 1 and 2 match the three cases: 0 takes the struct name and attribute
        // text, 1 only the attribute text, and 2 no arguments.
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    IStructInfo structInfo = Element as IStructInfo;
                    
                    if (structInfo != null)
                    {
                        switch (this._options)
                        {
                            case CorrectOptions.RemoveAttributesFromStruct:
                                if (this._attributes != null)
                                {
                                    return
                                        GetSecurityRulesFixDescription(0,
                                        structInfo.DisplayName, SecurityRuleUtilities.GetAttributesText(this._attributes));
                                }
                                break;

                            case CorrectOptions.RemoveAttributesFromConstructor:
                                if (this._attributes != null)
                                {
                                    return
                                        GetSecurityRulesFixDescription(1,
                                            SecurityRuleUtilities.GetAttributesText(this._attributes));
                                }
                                break;

                            case CorrectOptions.RemoveAttributesFromConstructorManually:
                            {
                                return
                                    GetSecurityRulesFixDescription(2);
                            }
                        }
                    }
                }

                return string.Empty;
            }
        }

        // Only index 0 is handled. It serves both attribute cases, because Correct_0 does not
        // depend on where the attributes came from.
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);
            }

            return false;
        }

        // Collects members from GetMembers(false) that are methods with IsConstructor set. It
        // returns null rather than an empty array when there are none; for example, a struct with
        // two constructors and three other methods yields a two-element array.
        private IMethodInfo[] GetConstructors(IStructInfo structInfo)
        {
            ArrayList alConstructors = new ArrayList();
            // The struct info is used through its ITypeMembersInfo interface to reach GetMembers.
            ITypeMembersInfo typeInfo = structInfo;

            if (typeInfo != null)
            {
                IMemberInfo[] members = typeInfo.GetMembers(false);

                if (members != null)
                {
                    foreach (IMemberInfo member in members)
                    {
                        IMethodInfo method = member as IMethodInfo;

                        if (method != null &&
                            method.IsConstructor)
                        {
                            alConstructors.Add(method);
                        }
                    }
                }
            }

            if (alConstructors != null &&
                alConstructors.Count > 0)
            {
                // Array.CreateInstance builds a typed IMethodInfo[] of the right length so the
                // untyped ArrayList contents can be copied into it.
                IMethodInfo[] constructors = (IMethodInfo[])Array.CreateInstance(typeof(IMethodInfo), alConstructors.Count);
                alConstructors.CopyTo(constructors);
                return constructors;
            }

            return null;
        }
    }
}
