/*
 * Flags types and methods that carry System.Security.SuppressUnmanagedCodeSecurityAttribute and
 * are reachable without a security check, and offers one correction that calls Comment on that
 * attribute. Check decides the violation from the element alone. The description, option and
 * correction members recast Element as a type or a method and build their text from its display
 * name and the word type or method. No fields carry state between Check and the other members.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
    [Serializable]
    [ModificationDate("10/22/2010")]
    [Category("TalreLio.Security")]
    [FxCopMapping("Microsoft.Security", "CA2118:ReviewSuppressUnmanagedCodeSecurityUsage")]
    public class ReviewSuppressUnmanagedCodeSecurityUsage : TalreLioSecurityRuleBase
    {
        #region Constants

        private const string TITLE = "Review suppress unmanaged code security usage";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.All;
        /// <summary>
        /// Both classes and methods are checked, so each member below tests the element as a type
        /// first and then as a method.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class | RuleTargets.Method;

        #endregion


        #region Initialization

        public ReviewSuppressUnmanagedCodeSecurityUsage()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion


        #region Overrides of AbstractRuleBase

        public override string ID
        {
            get { return "SE00008"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    var type = Element as ITypeInfo;
                    if (type != null)
                    {
                        IProjectFileInfo prFile = type.ResolveProjectFile();
                        if (prFile != null)
                        {
                            // Static is the fallback modifier word when the type is not protected;
                            // the converted text follows the syntax of the element's project file.
                            var protection = MemberInfoModifiers.Static;
                            if (type.IsProtected) protection = MemberInfoModifiers.Protected;

                            return GetSecurityRulesViolationDescription(new object[]
                                                                            {
                                                                                AmbienceProxy.ConvertModifiers(prFile,
                                                                                                               protection),
                                                                                type.DisplayName,
                                                                                "type"
                                                                            });
                        }
                    }

                    var method = Element as IMethodInfo;
                    if (method != null)
                    {
                        IProjectFileInfo prFile = method.ResolveProjectFile();
                        if (prFile != null)
                        {
                            // For a method, extern takes precedence over protected, so a protected
                            // extern method is described with the extern modifier.
                            var protection = MemberInfoModifiers.Static;
                            if (method.IsExtern) protection = MemberInfoModifiers.Extern;
                            else if (method.IsProtected) protection = MemberInfoModifiers.Protected;

                            return GetSecurityRulesViolationDescription(new object[]
                                                                            {
                                                                                AmbienceProxy.ConvertModifiers(prFile,
                                                                                                               protection),
                                                                                method.DisplayName,
                                                                                "method"
                                                                            });
                        }
                    }
                }

                // Empty when the element is neither a type nor a method, or when its project file
                // cannot be resolved.
                return string.Empty;
            }
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    var type = Element as ITypeInfo;
                    // The option text names the attribute and the element; this sole option is
                    // index 0 in Correct.
                    if (type != null)
                        return new[] {"Remove \"System.Security.SuppressUnmanagedCodeSecurityAttribute\" from the \"" + type.DisplayName + "\" type"};

                    var method = Element as IMethodInfo;
                    if (method != null)
                        return new[] {"Remove \"System.Security.SuppressUnmanagedCodeSecurityAttribute\" from the \"" + method.DisplayName + "\" method"};
                }

                return new string[0];
            }
        }

        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    var type = Element as ITypeInfo;
                    if (type != null)
                        return GetSecurityRulesFixDescription(new object[] {type.DisplayName, "type"});

                    var method = Element as IMethodInfo;
                    if (method != null)
                        return GetSecurityRulesFixDescription(new object[] {method.DisplayName, "method"});
                }

                return string.Empty;
            }
        }

        public override bool Check(IElementInfo element)
        {
            var elementInfo = element as ITypeInfo;
            if (elementInfo != null)
            {
                // A public or protected type is reported whenever it carries the attribute;
                // callers and security checks are not examined for types.
                if (elementInfo.IsPublic || elementInfo.IsProtected)
                {
                    if (RuleUtilities.HasAttribute(elementInfo, "System.Security.SuppressUnmanagedCodeSecurityAttribute", elementInfo.CaseSensitive))
                    {
                        return true;
                    }
                }
            }

            var methodInfo = element as IMethodInfo;
            // The attribute lookup uses the element's own case-sensitivity setting.
            if (methodInfo != null && RuleUtilities.HasAttribute(methodInfo, "System.Security.SuppressUnmanagedCodeSecurityAttribute", methodInfo.CaseSensitive))
            {
                // Methods that SecurityRuleUtilities.IsSecurityCriticalAware accepts are never
                // reported.
                if ((SecurityRuleUtilities.IsSecurityCriticalAware(methodInfo) == false))
                {
                    // Extern methods are judged by their callers, and all other methods by their
                    // own visibility and their own security check.
                    if (methodInfo.IsExtern)
                    {
                        // Extern methods in a class named exactly SafeNativeMethods are exempt.
                        if ((methodInfo.Parent != null) && (methodInfo.Parent.Name != "SafeNativeMethods"))
                        {
                            IMemberInfo[] callers = RuleUtilities.GetCallers(methodInfo);
                            if (callers != null)
                            {
                                // One public or protected caller without a security check is
                                // enough to report; other callers are ignored, and a null caller
                                // list means no violation.
                                foreach (IMemberInfo caller in callers)
                                {
                                    if (caller.IsPublic || caller.IsProtected)
                                    {
                                        if (SecurityRuleUtilities.HasSecurityCheck(caller) == false)
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if ((methodInfo.IsPublic || methodInfo.IsProtected) && (SecurityRuleUtilities.HasSecurityCheck(methodInfo) == false))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override bool Correct(int correctionOptionIndex)
        {
            // base.Correct runs first for every index; only index 0 edits the element.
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

        private bool Correct_0(IElementInfo elementInfo)
        {
            if (elementInfo != null)
            {
                var type = elementInfo as ITypeInfo;
                if (type != null)
                {
                    // A type without a matching attribute gets no edit here.
                    IAttributeInfo attributeInfo = RuleUtilities.GetAttribute(type, "System.Security.SuppressUnmanagedCodeSecurityAttribute", type.CaseSensitive);
                    if (attributeInfo != null)
                    {
                        IAttributeSectionInfo assemblyAttributeSectionInfo = attributeInfo.ParentAttributeSectionInfo;
                        // The display moves to the parent of the attribute's section before
                        // Comment is called on the attribute.
                        SetDisplayedElement(assemblyAttributeSectionInfo.Parent);

                        attributeInfo.Comment();
                        return true;
                    }
                }

                var method = elementInfo as IMethodInfo;
                if (method != null)
                {
                    IAttributeInfo attributeInfo = RuleUtilities.GetAttribute(method, "System.Security.SuppressUnmanagedCodeSecurityAttribute", method.CaseSensitive);
                    if (attributeInfo != null)
                    {
                        IAttributeSectionInfo assemblyAttributeSectionInfo = attributeInfo.ParentAttributeSectionInfo;
                        // Same steps as for a type: show the section's parent, then call Comment
                        // on the attribute.
                        SetDisplayedElement(assemblyAttributeSectionInfo.Parent);

                        attributeInfo.Comment();
                        return true;
                    }
                }
            }

            // False when the element is null or neither the type nor the method form carries the
            // attribute.
            return false;
        }

        #endregion
    }
}
