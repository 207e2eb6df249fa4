/*
 * Flags a public or protected method of a public type whose LinkDemand security attributes do not
 * match those of a method it overrides or implements, and can copy the missing attributes across.
 * Check walks the base methods and compares the method's LinkDemand attributes with those on the
 * base method and on its declaring type. On the first mismatch it stores the attributes to copy,
 * the base method and the direction in three fields. ViolationDescription, AutoCorrectionOptions,
 * CorrectDescription and Correct_0 read those fields afterwards, so they give meaningful results
 * only after Check has returned true for the same element.
 */
using System;
using System.Globalization;
using System.Security.Permissions;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
    [Serializable]
    [ModificationDate("10/22/2010")]
    [Category("TalreLio.Security")]
    [FxCopMapping("Microsoft.Security", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase")]
    public class OverrideLinkDemandsShouldBeIdenticalToBase : TalreLioSecurityRuleBase
    {
        #region Enums

        /// <summary>
        /// Records which side of the override lacks the LinkDemand attributes; Check sets it, and
        /// the description, option and correction members branch on it.
        /// </summary>
        private enum CorrectionEnum
        {
            MethodDoesNotHaveAttribute,
            BaseMethodDoesNotHaveAttribute
        }

        #endregion


        #region Constants

        private const string TITLE = "Override link demands should be identical to base";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.All;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;

        #endregion


        #region Fields

        /// <summary>
        /// LinkDemand attributes found on whichever side has them, with names rewritten in place by
        /// ResolveAttributes; these are the attributes Correct_0 copies.
        /// </summary>
        private IAttributeInfo[] _attributes;
        /// <summary>
        /// Overridden or implemented method matched by the last successful Check; its Parent
        /// decides between interface and class wording and whether the base is external.
        /// </summary>
        private IMethodInfo _baseMethod;
        private CorrectionEnum _options;

        #endregion


        #region Initialization

        public OverrideLinkDemandsShouldBeIdenticalToBase()
        {
            Title = TITLE;
            Severity = SEVERITY;
            // Targets is set through the virtual AvailableTargets, so it reflects the Method-only
            // constant.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion


        #region Overrides of AbstractRuleBase

        public override string ID
        {
            get { return "SE00007"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        public override string ViolationDescription
        {
            get
            {
                if ((Element != null))
                {
                    var method = Element as IMethodInfo;
                    if ((method != null) && (method.Parent != null) && (_baseMethod != null) &&
                        (_baseMethod.Parent != null))
                    {
                        IProjectFileInfo prFile = method.ProjectFile;
                        if (prFile != null)
                        {
                            // Defaults to the literal word Public; only a protected method gets
                            // its modifier text converted for the language of its project file.
                            string protection = "Public";
                            if (method.IsProtected)
                                protection = AmbienceProxy.ConvertModifiers(prFile, MemberInfoModifiers.Protected);

                            // The template index depends on the direction and on whether the base
                            // member lives on an interface: 0 and 1 when the method lacks the
                            // attributes, 2 and 3 when the base lacks them, with the even index
                            // for an interface. For example, a protected override missing a
                            // LinkDemand declared on a base class method uses template 1.
                            switch (_options)
                            {
                                case CorrectionEnum.MethodDoesNotHaveAttribute:
                                    if (_baseMethod.Parent is IInterfaceInfo)
                                    {
                                        return
                                            GetSecurityRulesViolationDescription(0, new object[]
                                                                                     {
                                                                                         protection,
                                                                                         method.Name,
                                                                                         method.Parent.DisplayName,
                                                                                         _baseMethod.Parent.DisplayName
                                                                                     });
                                    }

                                    return
                                        GetSecurityRulesViolationDescription(1, new object[]
                                                                                    {
                                                                                        protection, method.Name,
                                                                                        method.Parent.DisplayName,
                                                                                        _baseMethod.Parent.DisplayName
                                                                                    });

                                case CorrectionEnum.BaseMethodDoesNotHaveAttribute:
                                    if (_baseMethod.Parent is IInterfaceInfo)
                                    {
                                        return
                                            GetSecurityRulesViolationDescription(2, new object[]
                                                                                        {
                                                                                            protection, method.Name,
                                                                                            method.Parent.DisplayName,
                                                                                            _baseMethod.Parent.DisplayName
                                                                                        });
                                    }

                                    return
                                        GetSecurityRulesViolationDescription(3, new object[]
                                                                                    {
                                                                                        protection, method.Name,
                                                                                        method.Parent.DisplayName,
                                                                                        _baseMethod.Parent.DisplayName
                                                                                    });
                            }
                        }
                    }
                }

                // Reached when Check has not set _baseMethod, the element is not a method, or a
                // project file or parent is missing.
                return string.Empty;
            }
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Exactly one option is offered for each direction, and Correct maps it to index
                // 0.
                var method = Element as IMethodInfo;
                if ((method != null) && (_baseMethod != null) && (_baseMethod.Parent != null))
                {
                    switch (_options)
                    {
                        case CorrectionEnum.MethodDoesNotHaveAttribute:
                            return
                                new[]
                                    {
                                        string.Format(CultureInfo.InvariantCulture,
                                                      "Add \"{0}\" attributes to the method \"{1}\"",
                                                      SecurityRuleUtilities.GetAttributesText(_attributes), method.Name)
                                    };

                        case CorrectionEnum.BaseMethodDoesNotHaveAttribute:
                            // An external base method cannot be edited, so the option text asks
                            // for a manual change, and reading this getter clears _canCorrect as a
                            // side effect.
                            if (_baseMethod.Parent.ClassType == ClassInfoType.External)
                            {
                                _canCorrect = false;
                                return
                                    new[]
                                        {
                                            string.Format(CultureInfo.InvariantCulture,
                                                          "Add \"{0}\" attributes to the base method \"{1}\" manually because it declared in the external assembly",
                                                          SecurityRuleUtilities.GetAttributesText(_attributes),
                                                          _baseMethod.Name)
                                        };
                            }
                            return
                                new[]
                                    {
                                        string.Format(CultureInfo.InvariantCulture,
                                                      "Add \"{0}\" attributes to the base method \"{1}\"",
                                                      SecurityRuleUtilities.GetAttributesText(_attributes),
                                                      _baseMethod.Name)
                                    };
                    }
                }

                // Empty when no violation has been recorded for a method element.
                return new string[0];
            }
        }

        public override string CorrectDescription
        {
            get
            {
                if ((Element != null))
                {
                    var method = Element as IMethodInfo;
                    // Describes the fix only when there are stored attributes to list; a null or
                    // empty array yields an empty string.
                    if ((method != null) && (_attributes != null) && (_attributes.Length > 0))
                    {
                        return
                            GetSecurityRulesFixDescription(new object[]
                                                               {
                                                                   method.Name,
                                                                   SecurityRuleUtilities.GetAttributesText(_attributes)
                                                               });
                    }
                }

                return string.Empty;
            }
        }

        public override bool Check(IElementInfo element)
        {
            var elementInfo = element as IMethodInfo;
            // Only methods whose declaring type is public are examined; private and internal
            // members of such types are skipped unless they explicitly implement an interface.
            if ((elementInfo != null) && (elementInfo.Parent != null) && (elementInfo.Parent.IsPublic))
            {
                if (elementInfo.IsPublic || elementInfo.IsProtected || (elementInfo.ExplicitInterfaceImplementationType != null))
                {
                    // Each base method is compared in turn and the loop returns at the first
                    // mismatch, so at most one violation is recorded per method.
                    IMemberInfo[] baseMethods = RuleUtilities.GetBaseMethods(elementInfo);
                    if (baseMethods != null)
                    {
                        foreach (IMemberInfo baseMethod in baseMethods)
                        {
                            var methodInfo = baseMethod as IMethodInfo;
                            if (methodInfo != null)
                            {
                                // The method's own LinkDemand attributes are fetched again on
                                // every iteration, although the value does not depend on the base
                                // method.
                                IAttributeInfo[] secMethodAttrs =
                                    PrepareMethodInfoSecurityAttributes(elementInfo);
                                IAttributeInfo[] secMemberAttrs =
                                    SecurityRuleUtilities.GetSecurityAttributes(methodInfo, SecurityAction.LinkDemand);
                                // A LinkDemand on the base method's declaring type counts toward
                                // the base side as well.
                                IAttributeInfo[] secClassAttrs =
                                    SecurityRuleUtilities.GetSecurityAttributes(methodInfo.Parent,
                                                                              SecurityAction.LinkDemand);

                                // First mismatch: the method has no LinkDemand attributes (a null
                                // result) but the base method or its type does. Only the base
                                // member's own attributes are stored, so attributes declared only
                                // on the base type are not among those to copy.
                                if ((secMethodAttrs == null)
                                    &&
                                    ((((secMemberAttrs != null) && (secMemberAttrs.Length > 0)) ||
                                      ((secClassAttrs != null) && (secClassAttrs.Length > 0)))))
                                {
                                    ResolveAttributes(secMemberAttrs);

                                    _attributes = secMemberAttrs;
                                    _baseMethod = methodInfo;
                                    _options = CorrectionEnum.MethodDoesNotHaveAttribute;
                                    return true;
                                }

                                // Second mismatch: the method has LinkDemand attributes, and
                                // neither the base method nor its type returned any. An empty but
                                // non-null array on the base side does not count as missing here.
                                if (((secMethodAttrs != null) && (secMethodAttrs.Length > 0)) &&
                                    ((secMemberAttrs == null) && (secClassAttrs == null)))
                                {
                                    ResolveAttributes(secMethodAttrs);

                                    _attributes = secMethodAttrs;
                                    _baseMethod = methodInfo;
                                    _options = CorrectionEnum.BaseMethodDoesNotHaveAttribute;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Reached when no base method matches either mismatch pattern, including when both
            // sides carry LinkDemand attributes.
            return false;
        }

        public override bool Correct(int correctionOptionIndex)
        {
            // The base call runs first for every index; only index 0, the single option from
            // AutoCorrectionOptions, performs an edit.
            base.Correct(correctionOptionIndex);

            int optIndex = correctionOptionIndex;
            switch(optIndex)
            {
                case 0:
                    return Correct_0(Element);
                default:
                    return false;
            }
        }

        private static IAttributeInfo[] PrepareMethodInfoSecurityAttributes(IMethodInfo methodInfo)
        {
            return SecurityRuleUtilities.GetSecurityAttributes(methodInfo, SecurityAction.LinkDemand);
        }

        /// <summary>
        /// Rewrites each named attribute's Name in place to the FullyQualifiedName of the type
        /// returned by GetType. Because the same objects are stored in _attributes, these rewritten
        /// names are the ones Correct_0 later adds.
        /// </summary>
        private void ResolveAttributes(IAttributeInfo[] attributes)
        {
            if (attributes != null)
            {
                foreach (IAttributeInfo attribute in attributes)
                {
                    if ((attribute.Name != null) && (attribute.Name.Length > 0))
                    {
                        ITypeInfo type = attribute.GetType();
                        if (type != null)
                        {
                            attribute.Name = type.FullyQualifiedName;
                        }
                    }
                }
            }
        }

        #endregion
        
        private bool Correct_0(IElementInfo elementInfo)
        {
            var method = elementInfo as IMethodInfo;
            if ((method != null) && (_baseMethod != null) && (_attributes != null) && (_attributes.Length > 0))
            {
                // Argument text is captured for every attribute in a first pass, before any
                // attribute is added, and is matched back to its attribute by index in the second
                // pass.
                int attributesLength = _attributes.Length;
                var attrsText = new string[attributesLength];

                for (int i = 0; i < attributesLength; i++)
                {
                    IAttributeInfo attribute = _attributes[i];
                    attrsText[i] = attribute.GetArgumentsText();
                }

                for (int i = 0; i < attributesLength; i++)
                {
                    IAttributeInfo attribute = _attributes[i];
                    // Attributes with a null or empty name are skipped, so fewer attributes than
                    // were stored may be added.
                    if ((attribute.Name != null) && (attribute.Name.Length > 0))
                    {
                        if (_options == CorrectionEnum.MethodDoesNotHaveAttribute)
                        {
                            method.AddAttribute(attribute.Name, new[] {attrsText[i]});
                        }
                        else if (_options == CorrectionEnum.BaseMethodDoesNotHaveAttribute)
                        {
                            // The check runs on the first named attribute, before anything is
                            // added, so an external base method receives no attributes and the
                            // correction ends with CirCorrectException.
                            if ((_baseMethod.Parent != null) && (_baseMethod.Parent.ClassType == ClassInfoType.External))
                            {
                                throw new CirCorrectException(
                                    "Can’t add attributes to the base method because it is declared in an external assembly.");
                            }

                            _baseMethod.AddAttribute(attribute.Name, new[] {attrsText[i]});
                        }
                    }
                }

                // After the base method is edited, the displayed element moves to it; in the other
                // direction the display stays on the checked method.
                if (_options == CorrectionEnum.BaseMethodDoesNotHaveAttribute)
                {
                    SetDisplayedElement(_baseMethod);
                }

                return true;
            }

            // Returns false when Check recorded nothing or the stored attribute array is null or
            // empty.
            return false;
        }
    }
}
