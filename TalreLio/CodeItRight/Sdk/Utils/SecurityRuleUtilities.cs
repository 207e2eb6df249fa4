/*
 * Answers security questions about code elements for analysis rules. It reads their declarative
 * security attributes, scans member bodies for imperative permission calls and checks assembly,
 * type and member critical or transparent markings. GetSecurityAttributes is the shared source of
 * attributes. It resolves each attribute's type through the parser service and keeps those whose
 * resolved type passes IsAssignableFrom against System.Security.Permissions.SecurityAttribute. The
 * action filters and Has predicates then keep attributes whose positional SecurityAction argument,
 * found by walking the parsed argument expressions, matches the wanted action; member queries fall
 * back to the declaring type when the member has none. The class holds no state.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using System.Text;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Sdk.Utils
{
    /// <summary>
    /// Static helper class with no instance state; every public entry point is static and takes the
    /// element or attribute array to inspect as an argument.
    /// </summary>
    public sealed class SecurityRuleUtilities
    {
        /// <summary>
        /// The private constructor stops instances from being created, since every member is
        /// static.
        /// </summary>
        SecurityRuleUtilities()
        {
        }

        /// <summary>
        /// Returns the declared attributes of a member, assembly or type whose resolved type passes
        /// the SecurityAttribute check, in section order then attribute order. It returns null
        /// rather than an empty array when nothing qualifies, or when the element is none of those
        /// three kinds.
        /// </summary>
        public static IAttributeInfo[] GetSecurityAttributes(IElementInfo elementInfo)
        {
            ArrayList collectedAttributes = new ArrayList();

            IAttributeSectionInfo[] attributeSections = null;

            // The casts are tried member first, then assembly, then type, so an element that
            // implements more than one of these interfaces is read through the first match.
            IMemberInfo memberInfo = elementInfo as IMemberInfo;

            if (memberInfo != null)
            {
                attributeSections = memberInfo.GetAttributes();
            }
            else
            {
                IAssemblyInfo assemblyInfo = elementInfo as IAssemblyInfo;

                if (assemblyInfo != null)
                {
                    attributeSections = assemblyInfo.GetAttributes();
                }
                else
                {
                    ITypeInfo typeInfo = elementInfo as ITypeInfo;

                    if (typeInfo != null)
                    {
                        attributeSections = typeInfo.GetAttributes();
                    }
                }
            }

            if (attributeSections != null)
            {
                for (int i = 0, count = attributeSections.Length; i < count; i++)
                {
                    IAttributeSectionInfo attributeSectionInfo = attributeSections[i];

                    // A section without a project file cannot be tied to a compilation unit, so
                    // its attributes are skipped entirely rather than being resolved without
                    // context.
                    if (attributeSectionInfo != null && attributeSectionInfo.ProjectFile != null)
                    {
                        // The first namespace declaration of the section's source file is the
                        // scope in which short attribute names such as FileIOPermission are
                        // resolved; the project name may be null when the file has no project.
                        INamespaceDeclaration nsDeclaration = GetNamespaceDeclaration(
                            attributeSectionInfo.ProjectFile.Project != null ? attributeSectionInfo.ProjectFile.Project.Name : null,
                            attributeSectionInfo.ProjectFile.FullName);

                        IAttributeInfo[] attributes = attributeSectionInfo.GetAttributes();

                        // The project must be reachable from the namespace declaration because its
                        // CaseSensitive flag decides how the attribute name is matched during
                        // resolution.
                        if (attributes != null && nsDeclaration != null && nsDeclaration.ProjectFile != null && nsDeclaration.ProjectFile.Project != null)
                        {
                            for (int j = 0, acount = attributes.Length; j < acount; j++)
                            {
                                IAttributeInfo attribute = attributes[j];

                                if (attribute != null)
                                {
                                    IType resolvedType = RuleUtilities.ResolveAttributeType(nsDeclaration, attribute.Name,
                                        nsDeclaration.ProjectFile.Project.CaseSensitive);

                                    if (resolvedType != null)
                                    {
                                        ITypeInfo rsTypeInfo = CodeElementInfoFactory.GetTypeInfo(resolvedType);

                                        // An attribute whose type cannot be resolved, or whose
                                        // type info is missing, is silently left out rather than
                                        // treated as a security attribute.
                                        if (rsTypeInfo != null && rsTypeInfo.IsAssignableFrom("System.Security.Permissions.SecurityAttribute"))
                                            collectedAttributes.Add(attribute);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Callers test the result for null, so an empty result is reported as null and never
            // as a zero-length array.
            if (collectedAttributes.Count > 0)
            {
                IAttributeInfo[] securityAttributes = new IAttributeInfo[collectedAttributes.Count];

                collectedAttributes.CopyTo(securityAttributes);

                return securityAttributes;
            }

            return null;
        }

        /// <summary>
        /// Filters GetSecurityAttributes by the action's enum name, always ignoring case regardless
        /// of the element's case sensitivity, unlike the array-based overloads. Returns null when
        /// no attribute carries that action.
        /// </summary>
        public static IAttributeInfo[] GetSecurityAttributes(IElementInfo elementInfo, SecurityAction action)
        {
            string sAction = action.ToString();

            IAttributeInfo[] attributes = GetSecurityAttributes(elementInfo);

            if (attributes != null)
            {
                ArrayList collectedAttributes = new ArrayList();
                for (int i = 0, count = attributes.Length; i < count; i++)
                {
                    IAttributeInfo attributeInfo = attributes[i];

                    if (attributeInfo != null)
                    {
                        string name = FindSecurityAction(attributeInfo);

                        // Comparing lengths first is a quick rejection before the string
                        // comparison. FindSecurityAction never returns null, so an attribute with
                        // no recognisable action fails here on length, since no SecurityAction
                        // name is empty.
                        if (name != null && sAction.Length == name.Length)
                        {
                            if (string.Compare(sAction, name, StringComparison.OrdinalIgnoreCase) == 0)
                                collectedAttributes.Add(attributeInfo);
                        }
                    }
                }

                if (collectedAttributes != null && collectedAttributes.Count > 0)
                {
                    IAttributeInfo[] securityAttributes = new IAttributeInfo[collectedAttributes.Count];

                    collectedAttributes.CopyTo(securityAttributes);

                    return securityAttributes;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects attributes for the three demand actions, Demand, LinkDemand and
        /// InheritanceDemand, in that order, using the member-with-type-fallback lookup.
        /// </summary>
        public static IAttributeInfo[] GetSecurityActionAttributes(IMemberInfo memberInfo)
        {
            return GetSecurityActionAttributes(memberInfo,
                SecurityAction.Demand, SecurityAction.LinkDemand, SecurityAction.InheritanceDemand);
        }

        /// <summary>
        /// Concatenates the per-action results in the order the actions are given, so a duplicated
        /// action yields duplicated attributes. Returns null for a null member or action array, or
        /// when no action matches.
        /// </summary>
        public static IAttributeInfo[] GetSecurityActionAttributes(IMemberInfo memberInfo, params SecurityAction[] actions)
        {
            if (memberInfo != null && actions != null)
            {
                int count = actions.Length;

                ArrayList securityAttributes = new ArrayList();

                for (int i = 0; i < count; i++)
                {
                    // Resolves to the single-action member overload, so for each action separately
                    // the member's own attributes are preferred and the declaring type is used
                    // only when the member has none for that action.
                    IAttributeInfo[] actionAttributes = GetSecurityActionAttributes(memberInfo, actions[i]);

                    if (actionAttributes != null && actionAttributes.Length > 0)
                        securityAttributes.AddRange(actionAttributes);
                }

                if (securityAttributes != null && securityAttributes.Count > 0)
                {
                    IAttributeInfo[] attributes = (IAttributeInfo[])
                        Array.CreateInstance(typeof(IAttributeInfo), securityAttributes.Count);

                    securityAttributes.CopyTo(attributes);

                    return attributes;
                }
            }

            return null;
        }

        /// <summary>
        /// Joins attribute names with ", " in array order, skipping null or empty names. A null
        /// array gives an empty string.
        /// </summary>
        public static string GetAttributesText(IAttributeInfo[] attributes)
        {
            StringBuilder builder = new StringBuilder();

            if (attributes != null)
            {
                for (int i = 0, count = attributes.Length; i < count; i++)
                {
                    IAttributeInfo attributeInfo = attributes[i];

                    string name = attributeInfo.Name;

                    if (name != null && name.Length > 0)
                    {
                        builder.Append(name);

                        if (i < count - 1)
                            builder.Append(", ");
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Looks at the member's own security attributes first, matching case by the member's
        /// CaseSensitive flag. Only when none match does it fall back to the declaring type, so
        /// type-level attributes never add to member-level ones for the same action.
        /// </summary>
        public static IAttributeInfo[] GetSecurityActionAttributes(IMemberInfo memberInfo, SecurityAction action)
        {
            if (memberInfo != null)
            {
                IAttributeInfo[] result = GetSecurityActionAttributes(GetSecurityAttributes(memberInfo),
                    action, memberInfo.CaseSensitive);

                if (result != null && result.Length > 0)
                    return result;

                // Parent is the declaring type, so this goes to the type overload, which does not
                // look any further up than that type.
                result = GetSecurityActionAttributes(memberInfo.Parent, action);

                if (result != null && result.Length > 0)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Type counterpart of the params member overload: results per action are appended in
        /// action order and null is returned when nothing matches.
        /// </summary>
        public static IAttributeInfo[] GetSecurityActionAttributes(ITypeInfo typeInfo, params SecurityAction[] actions)
        {
            if (typeInfo != null && actions != null)
            {
                int count = actions.Length;

                ArrayList securityAttributes = new ArrayList();

                for (int i = 0; i < count; i++)
                {
                    IAttributeInfo[] actionAttributes = GetSecurityActionAttributes(typeInfo, actions[i]);

                    if (actionAttributes != null && actionAttributes.Length > 0)
                        securityAttributes.AddRange(actionAttributes);
                }

                if (securityAttributes != null && securityAttributes.Count > 0)
                {
                    IAttributeInfo[] attributes = (IAttributeInfo[])
                        Array.CreateInstance(typeof(IAttributeInfo), securityAttributes.Count);

                    securityAttributes.CopyTo(attributes);

                    return attributes;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks only the type's own security attributes; there is no fallback to base types,
        /// enclosing types or the assembly.
        /// </summary>
        public static IAttributeInfo[] GetSecurityActionAttributes(ITypeInfo typeInfo, SecurityAction action)
        {
            if (typeInfo != null)
            {
                IAttributeInfo[] result = GetSecurityActionAttributes(GetSecurityAttributes(typeInfo),
                    action, typeInfo.CaseSensitive);

                if (result != null && result.Length > 0)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Core action filter shared by the member and type overloads. The attributes are kept in
        /// input order when their positional SecurityAction argument names the action, compared
        /// ordinally with or without case as the flag says.
        /// </summary>
        public static IAttributeInfo[] GetSecurityActionAttributes(IAttributeInfo[] attributes,
            SecurityAction action, bool isCaseSensitive)
        {
            if (attributes != null)
            {
                ArrayList collectedAttributes = new ArrayList();

                // Enum.GetName gives the declared member name, for example "LinkDemand" for
                // SecurityAction.LinkDemand, which is what the parsed argument identifier is
                // compared against.
                string sAction = Enum.GetName(typeof(SecurityAction), action);

                for (int i = 0, count = attributes.Length; i < count; i++)
                {
                    string name = FindSecurityAction(attributes[i]);

                    if (name != null && sAction.Length == name.Length)
                    {
                        if (string.Compare(name, sAction, ((isCaseSensitive) ? StringComparison.Ordinal
                            : StringComparison.OrdinalIgnoreCase)) == 0)
                            collectedAttributes.Add(attributes[i]);
                    }
                }

                if (collectedAttributes != null && collectedAttributes.Count > 0)
                {
                    IAttributeInfo[] actionAttributes = new IAttributeInfo[collectedAttributes.Count];

                    collectedAttributes.CopyTo(actionAttributes);

                    return actionAttributes;
                }
            }

            return null;
        }

        /// <summary>
        /// A member counts as security-checked when any of Demand, LinkDemand or InheritanceDemand
        /// is found declaratively on it or its type, or imperatively in its body.
        /// </summary>
        public static bool HasSecurityCheck(IMemberInfo memberInfo)
        {
            return HasSecurityAction(memberInfo, SecurityAction.Demand,
                SecurityAction.LinkDemand, SecurityAction.InheritanceDemand);
        }

        /// <summary>
        /// Short-circuits on the first action found; a null member or null action array gives false
        /// here, before the single-action overload is reached.
        /// </summary>
        public static bool HasSecurityAction(IMemberInfo memberInfo, params SecurityAction[] actions)
        {
            if (memberInfo != null && actions != null)
            {
                for (int i = 0, count = actions.Length; i < count; i++)
                    if (HasSecurityAction(memberInfo, actions[i]))
                        return true;
            }

            return false;
        }

        public static bool HasSecurityAction(ITypeInfo typeInfo, params SecurityAction[] actions)
        {
            if (typeInfo != null && actions != null)
            {
                for (int i = 0, count = actions.Length; i < count; i++)
                    if (HasSecurityAction(typeInfo, actions[i]))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Three sources are tried in order and the first hit wins: the member's own attributes,
        /// the declaring type's attributes, then creation expressions in the member's body. A null
        /// member gives true, so callers that want false for null must check it themselves, as the
        /// params overload does.
        /// </summary>
        public static bool HasSecurityAction(IMemberInfo memberInfo, SecurityAction action)
        {
            if (memberInfo != null)
            {
                return
                    HasSecurityAction(GetSecurityAttributes(memberInfo), action, memberInfo.CaseSensitive)
                    || HasSecurityAction(memberInfo.Parent, action) || HasImperativeSecurityAction(memberInfo, action);
            }

            return true;
        }

        /// <summary>
        /// Looks for a call in the member body whose single identifier has the action's name, for
        /// example "Demand" for SecurityAction.Demand. It accepts the call only when
        /// ReservedKeywords accepts that identifier and its definition is a method on a class that
        /// inherits IPermission or IStackWalk.
        /// </summary>
        public static bool HasImperativeSecurityAction(IMemberInfo memberInfo, SecurityAction action)
        {
            IMember member = CodeElementFactory.GetMember(memberInfo);

            if (member != null)
            {
                ExpressionCollection expressions = member.GetExpressions(ExpressionType.Creation);

                if (expressions != null)
                {
                    // The parser service is fetched from the service manager and used without a
                    // null check, so this method requires that service to be registered.
                    IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                        typeof(IParserService));

                    TalreLio.CodeObjectModel.Reflection.IClassInterface permissionInterface =
                        parserService.GetSystemClass("System.Security.IPermission", true);

                    TalreLio.CodeObjectModel.Reflection.IClassInterface stackWalkInterface =
                        parserService.GetSystemClass("System.Security.IStackWalk", true);

                    string name = action.ToString();

                    for (int i = 0, count = expressions.Count; i < count; i++)
                    {
                        IExpression expression = expressions[i];

                        // Only expressions with exactly one identifier are considered; longer
                        // chains are skipped.
                        if (expression.Identifiers != null && expression.Identifiers.Count == 1)
                        {
                            IIdentifier identifier = expression.Identifiers.LastItem;

                            if (identifier != null && ReservedKeywords.IsImperativeSecurity(identifier.Name)
                                && name != null && identifier.Name != null && identifier.Name.Length == name.Length)
                            {
                                // Name matching follows the member's CaseSensitive flag, so in a
                                // case-insensitive language "demand" also matches Demand.
                                if (string.Compare(name, identifier.Name, memberInfo.CaseSensitive ?
                                    StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    object definition = identifier.Definition;

                                    // When the parser left the identifier unresolved, resolution
                                    // is attempted against the member's declaring class; a
                                    // declaring element that is not an IClassBase is passed as
                                    // null.
                                    if (definition == null)
                                    {
                                        definition = RuleUtilities.ResolveIdentifierDefinition(identifier,
                                            expression, member.Parent as IClassBase);
                                    }

                                    if (definition != null)
                                    {
                                        TalreLio.CodeObjectModel.Reflection.IMethod method =
                                            definition as TalreLio.CodeObjectModel.Reflection.IMethod;

                                        if (method != null && IsImperativeSecurityMethod(permissionInterface,
                                            stackWalkInterface, method))
                                        {
                                            return true;
                                        }

                                        // An ArrayList definition holds several candidate
                                        // definitions. Each candidate is checked, whether it is a
                                        // single method or a method collection, and any one
                                        // inheriting from the permission interfaces is enough.
                                        ArrayList notSureDefinitions = definition as ArrayList;

                                        if (notSureDefinitions != null)
                                        {
                                            for (int j = 0, jcount = notSureDefinitions.Count; j < jcount; j++)
                                            {
                                                method = notSureDefinitions[j] as TalreLio.CodeObjectModel.Reflection.IMethod;

                                                if (method != null && IsImperativeSecurityMethod(permissionInterface,
                                                    stackWalkInterface, method))
                                                {
                                                    return true;
                                                }

                                                MethodCollection methods = notSureDefinitions[j] as MethodCollection;

                                                if (methods != null)
                                                {
                                                    for (int k = 0, kcount = methods.Count; k < kcount; k++)
                                                    {
                                                        method = methods[k];

                                                        if (IsImperativeSecurityMethod(permissionInterface,
                                                            stackWalkInterface, method))
                                                        {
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
                }
            }

            return false;
        }

        /// <summary>
        /// Type-level check: only the type's own declarative attributes count. Returns false for a
        /// null type, unlike the member overload.
        /// </summary>
        public static bool HasSecurityAction(ITypeInfo typeInfo, SecurityAction action)
        {
            if (typeInfo != null && HasSecurityAction(GetSecurityAttributes(typeInfo), action, typeInfo.CaseSensitive))
                return true;

            return false;
        }

        /// <summary>
        /// True when some attribute carries the action and is not a HostProtectionAttribute, so a
        /// type marked only with HostProtection does not count as having a demand.
        /// </summary>
        public static bool HasSecurityAction(IAttributeInfo[] attributes, SecurityAction action, bool isCaseSensitive)
        {
            if (attributes != null)
            {
                string sAction = Enum.GetName(typeof(SecurityAction), action);

                for (int i = 0, count = attributes.Length; i < count; i++)
                {
                    string name = FindSecurityAction(attributes[i]);

                    if (name != null && sAction.Length == name.Length)
                    {
                        if (string.Compare(name, sAction, ((isCaseSensitive) ? StringComparison.Ordinal
                            : StringComparison.OrdinalIgnoreCase)) == 0)
                        {
                            // The per-attribute host-protection test checks the attribute's exact
                            // type name, so an attribute with a matching action is skipped only
                            // when it is itself HostProtectionAttribute.
                            if (!HasOnlyHostProtectionPermission(attributes[i], isCaseSensitive))
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True only when the type has at least one security attribute and every one of them is
        /// HostProtectionAttribute. A type with no security attributes gives false, since
        /// GetSecurityAttributes returns null in that case.
        /// </summary>
        public static bool HasOnlyHostProtectionPermission(ITypeInfo typeInfo, bool isCaseSensitive)
        {
            IAttributeInfo[] attributes = GetSecurityAttributes(typeInfo);

            if (attributes != null)
            {
                for (int i = 0, count = attributes.Length; i < count; i++)
                {
                    IAttributeInfo attributeInfo = attributes[i];

                    if (!HasOnlyHostProtectionPermission(attributeInfo, isCaseSensitive))
                        return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the attribute's type full name with
        /// System.Security.Permissions.HostProtectionAttribute, exact or case-insensitive per the
        /// flag. Derived attribute types do not match, and a null attribute or unresolved type
        /// gives false.
        /// </summary>
        public static bool HasOnlyHostProtectionPermission(IAttributeInfo attributeInfo, bool isCaseSensitive)
        {
            if (attributeInfo != null)
            {
                ITypeInfo attributeType = attributeInfo.GetType();

                if (attributeType != null)
                {
                    if (attributeType.FullyQualifiedName.Length == "System.Security.Permissions.HostProtectionAttribute".Length)
                    {
                        if (string.Compare(attributeType.FullyQualifiedName, "System.Security.Permissions.HostProtectionAttribute",
                            isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true unless the member sits in a project whose assembly info lacks
        /// SecurityTransparentAttribute. In that case the result is whether the assembly has
        /// SecurityCriticalAttribute. So a null member, a member without project or assembly info,
        /// or a transparent assembly all give true.
        /// </summary>
        public static bool IsSecurityCriticalAware(IMemberInfo memberInfo)
        {
            if (memberInfo != null)
            {
                if (memberInfo.ProjectFile != null && memberInfo.ProjectFile.Project != null)
	            {
                    IAssemblyInfo assemblyInfo = memberInfo.ProjectFile.Project.AssemblyInfo;

		            if (assemblyInfo != null)
		            {
                        if (!RuleUtilities.HasAttribute(assemblyInfo, "System.Security.SecurityTransparentAttribute",
                            memberInfo.CaseSensitive))
                        {
                            return RuleUtilities.HasAttribute(assemblyInfo, "System.Security.SecurityCriticalAttribute",
                                memberInfo.CaseSensitive);
                        }
		            }
	            }
            }

            return true;
        }

        /// <summary>
        /// The order of checks decides the result. Critical-with-Everything on the declaring type,
        /// or SecurityCritical on the member or type itself, makes the element critical.
        /// Critical-with-Everything on the assembly also makes it critical. Otherwise, a plain
        /// SecurityCritical or SecurityTransparent attribute on the assembly makes it not critical.
        /// With none of these markings, the result is critical only when explicitlyMarked is false.
        /// </summary>
        public static bool IsSecurityCritical(ICodeElementInfo codeElementInfo, bool explicitlyMarked)
        {
            IAssemblyInfo assemblyInfo = null;

            bool isCaseSensitive = false;

            ITypeInfo typeInfo = null;

            IMemberInfo memberInfo = null;

            if (codeElementInfo != null)
            {
                memberInfo = codeElementInfo as IMemberInfo;

                // A member without a project file keeps its reference here, so its own
                // SecurityCritical attribute is still checked below. With no project, though,
                // there is no assembly or declaring type, and matching is case-insensitive because
                // isCaseSensitive stays false.
                if (memberInfo != null && memberInfo.ProjectFile != null && memberInfo.ProjectFile.Project != null)
                {
                    isCaseSensitive = memberInfo.CaseSensitive;

                    assemblyInfo = memberInfo.ProjectFile.Project.AssemblyInfo;

                    typeInfo = memberInfo.Parent;
                }

                // For a type, the case sensitivity and assembly are taken, and typeInfo is the type
                // itself, so its own critical markings are checked before the assembly rules apply.
                ITypeInfo ti = codeElementInfo as ITypeInfo;
                if (ti != null && ti.Project != null)
                {
                    isCaseSensitive = ti.CaseSensitive;
                    assemblyInfo = ti.Project.AssemblyInfo;
                    typeInfo = ti;
                }
            }

            if (typeInfo != null && IsMarkedSecurityCriticalScopeEverything(typeInfo, isCaseSensitive))
                return true;

            // The attribute is looked up on the element passed in, so for a member this checks the
            // member itself and the declaring type has already been covered above. For example, a
            // method in a class marked SecurityCritical(SecurityCriticalScope.Everything) returns
            // true at the first check.
            if ((memberInfo != null || codeElementInfo is ITypeInfo) && RuleUtilities.HasAttribute(codeElementInfo, "System.Security.SecurityCriticalAttribute",
                isCaseSensitive))
            {
                return true;
            }

            if (assemblyInfo != null && IsMarkedSecurityCriticalScopeEverything(assemblyInfo, isCaseSensitive))
                return true;

            if (assemblyInfo != null && RuleUtilities.HasAttribute(assemblyInfo, "System.Security.SecurityCriticalAttribute",
                isCaseSensitive))
            {
                return false;
            }

            if (assemblyInfo != null && RuleUtilities.HasAttribute(assemblyInfo, "System.Security.SecurityTransparentAttribute",
                isCaseSensitive))
            {
                return false;
            }

            // Reached with no markings at all, or with a null element. Passing explicitlyMarked as
            // true therefore treats unmarked code as not critical, and false treats it as
            // critical.
            return !explicitlyMarked;
        }

        /// <summary>
        /// True when every attribute is unrestricted; a null or empty array is vacuously true, and
        /// the first restricted attribute makes it false.
        /// </summary>
        public static bool IsUnrestricted(IAttributeInfo[] attributes)
        {
            if (attributes != null)
            {
                for (int i = 0, count = attributes.Length; i < count; i++)
                {
                    if (!IsUnrestricted(attributes[i]))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when the trimmed argument text contains an unrestricted-true setting. A null
        /// attribute, null argument text, or text empty after trimming gives false.
        /// </summary>
        public static bool IsUnrestricted(IAttributeInfo attributeInfo)
        {
            if (attributeInfo != null)
            {
                string attributeArguments = attributeInfo.GetArgumentsText();

                if (attributeArguments != null)
                {
                    // Trimming drops the leading positional argument and all whitespace. For
                    // example, "SecurityAction.Demand, Unrestricted = true" becomes
                    // ",Unrestricted=true". An argument list with no comma is only stripped of
                    // whitespace.
                    attributeArguments = TrimAttributeArguments(attributeArguments);

                    if (attributeArguments.Length > 0)
                    {
                        // The match is ordinal and ignores case, so "Unrestricted=true" as it is
                        // usually written in source matches.
                        // "unrestricted:=true" covers the named-argument syntax that uses ":=".
                        if (attributeArguments.IndexOf("unrestricted=true", StringComparison.OrdinalIgnoreCase) >= 0
                            || attributeArguments.IndexOf("unrestricted:=true", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True as soon as one type-level attribute and one method-level attribute have the same
        /// attribute type and identical trimmed arguments. Null arrays give false.
        /// </summary>
        public static bool IsSubsetOf(IAttributeInfo[] typeSecureActionAttributes,
            IAttributeInfo[] methodSecureActionAttributes)
        {
            if (typeSecureActionAttributes != null)
            {
                for (int i = 0, count = typeSecureActionAttributes.Length; i < count; i++)
                {
                    IAttributeInfo typeActionAttribute = typeSecureActionAttributes[i];

                    ITypeInfo typeType = typeActionAttribute.GetType();

                    if (typeType != null && methodSecureActionAttributes != null)
                    {
                        for (int j = 0, jcount = methodSecureActionAttributes.Length; j < jcount; j++)
                        {
                            IAttributeInfo methodActionAttribute = methodSecureActionAttributes[j];

                            ITypeInfo methodType = methodActionAttribute.GetType();

                            // The two type names must be of equal length before either the name
                            // comparison or the IsAssignableFrom check is tried; case handling
                            // follows the type-level attribute type.
                            if (methodType != null && typeType.FullyQualifiedName != null && methodType.FullyQualifiedName != null
                                && typeType.FullyQualifiedName.Length == methodType.FullyQualifiedName.Length)
                            {
                                if (string.Compare(typeType.FullyQualifiedName, methodType.FullyQualifiedName,
                                    typeType.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0
                                    || typeType.IsAssignableFrom(methodType.FullyQualifiedName))
                                {
                                    // Both argument texts are trimmed the same way, so the
                                    // positional action is dropped before comparison. For example,
                                    // "SecurityAction.Demand, Unrestricted = true" and
                                    // "SecurityAction.LinkDemand, Unrestricted=true" both become
                                    // ",Unrestricted=true" and match.
                                    string arguments = typeActionAttribute.GetArgumentsText();

                                    if (arguments != null && arguments.Length > 0)
                                        arguments = TrimAttributeArguments(arguments);

                                    string methodArguments = methodActionAttribute.GetArgumentsText();

                                    if (methodArguments != null && methodArguments.Length > 0)
                                        methodArguments = TrimAttributeArguments(methodArguments);

                                    if (arguments != null && methodArguments != null && arguments.Length == methodArguments.Length)
                                    {
                                        if (string.Compare(arguments, methodArguments, typeType.CaseSensitive ?
                                            StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            return true;
                                        }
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
        /// True when the element's SecurityCriticalAttribute has a positional argument that the
        /// scope walk reduces to the name "Everything", compared with the given case sensitivity.
        /// Missing attribute or non-expression arguments give false.
        /// </summary>
        static bool IsMarkedSecurityCriticalScopeEverything(IElementInfo elementInfo, bool isCaseSensitive)
        {
            IAttributeInfo attribute = RuleUtilities.GetAttribute(elementInfo, "System.Security.SecurityCriticalAttribute",
                isCaseSensitive);

            if (attribute != null)
            {
                IExpression[] expressions = attribute.GetPositionalArguments() as IExpression[];

                if (expressions != null)
                {
                    for (int i = 0, count = expressions.Length; i < count; i++)
                    {
                        IExpression expression = expressions[i];

                        string name = FindSecurityCriticalScopeInExpression(expression);

                        if (name != null && name.Length == "Everything".Length)
                        {
                            if (string.Compare(name, "Everything", isCaseSensitive ? StringComparison.Ordinal
                                : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks down first inner expressions: an optional Assignment, up to two Argument levels,
        /// then a required Creation node that passes IsSecurityActionExpression. It returns that
        /// Creation node's last identifier name, or null if the shape does not match.
        /// </summary>
        static string FindSecurityCriticalScopeInExpression(IExpression expression)
        {
            IExpression parentExpression = expression;

            // Each optional step descends only when the first inner expression has the expected
            // type; otherwise the next step looks at the same node, so any of the optional
            // wrappers may be absent.
            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Assignment)
            {
                parentExpression = parentExpression.InnerExpressions[0];
            }

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Argument)
            {
                parentExpression = parentExpression.InnerExpressions[0];
            }

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Argument)
            {
                parentExpression = parentExpression.InnerExpressions[0];
            }

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Creation &&
                IsSecurityActionExpression(parentExpression.InnerExpressions[0]))
            {
                parentExpression = parentExpression.InnerExpressions[0];

                if (parentExpression.Identifiers != null && parentExpression.Identifiers.Count > 0 &&
                    parentExpression.Identifiers.LastItem != null)
                {
                    return parentExpression.Identifiers.LastItem.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Fetches the parser service on every call and asks it for the compilation unit of the
        /// given project file. Returns that unit's first namespace declaration, or null when the
        /// file has no compilation unit.
        /// </summary>
        static INamespaceDeclaration GetNamespaceDeclaration(string projectName, string projectFileFullName)
        {
            IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(
                typeof(IParserService));

            ICompilationUnit cu = parserService.GetCompilationUnitFromProjectFileName(projectName, projectFileFullName);

            if (cu != null)
                return cu.NamespaceDeclarations[0];

            return null;
        }

        /// <summary>
        /// Returns the first non-empty action name found among the attribute's positional
        /// arguments. It returns string.Empty, never null, when there are no expression arguments
        /// or none names an action.
        /// </summary>
        static string FindSecurityAction(IAttributeInfo attributeInfo)
        {
            IExpression[] expressions = attributeInfo.GetPositionalArguments() as IExpression[];

            if (expressions != null)
            {
                for (int i = 0, count = expressions.Length; i < count; i++)
                {
                    IExpression expression = expressions[i];

                    string actionName = FindSecurityActionInExpression(expression);
                    if (actionName != null && actionName.Length > 0)
                        return actionName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Tries the structured walk first, the same wrapper steps as the scope finder. It then
        /// falls back to a member-access search, so either parse shape of a SecurityAction argument
        /// can yield the action name; null is returned when neither matches.
        /// </summary>
        static string FindSecurityActionInExpression(IExpression expression)
        {
            IExpression parentExpression = expression;

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Assignment)
            {
                parentExpression = parentExpression.InnerExpressions[0];
            }

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Argument)
            {
                parentExpression = parentExpression.InnerExpressions[0];
            }

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Argument)
            {
                parentExpression = parentExpression.InnerExpressions[0];
            }

            // The Creation node qualifies only when a node below it is named SecurityAction; its
            // own last identifier, the member name after the qualifier, is returned.
            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Creation &&
                IsSecurityActionExpression(parentExpression.InnerExpressions[0]))
            {
                parentExpression = parentExpression.InnerExpressions[0];

                if (parentExpression.Identifiers != null && parentExpression.Identifiers.Count > 0 &&
                    parentExpression.Identifiers.LastItem != null)
                {
                    return parentExpression.Identifiers.LastItem.Name;
                }
            }

            // The parser gives "SecurityAction.X" as the member access X (down the argument's first
            // inner expressions) whose qualifier is named SecurityAction.
            IExpression access = expression != null ? expression.FindByType(ExpressionType.MemberAccess) : null;
            IExpression qualifier = access;
            // Descends first inner expressions until the first node that has identifiers. Only
            // that node is checked as the qualifier; the loop breaks after it whether or not it
            // matched.
            while (qualifier != null && qualifier.InnerExpressions != null && qualifier.InnerExpressions.Count > 0)
            {
                qualifier = qualifier.InnerExpressions[0];
                if (qualifier.Identifiers != null && qualifier.Identifiers.Count > 0)
                {
                    if (string.Compare(qualifier.Identifiers.LastItem.Name, "SecurityAction", StringComparison.OrdinalIgnoreCase) == 0
                        && access.Identifiers != null && access.Identifiers.Count > 0)
                        return access.Identifiers.LastItem.Name;
                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks that a Creation node's qualifier is SecurityAction. After the same optional
        /// Assignment and Argument steps, a Creation or ElementAccess child whose last identifier
        /// is "SecurityAction", ignoring case, gives true.
        /// </summary>
        static bool IsSecurityActionExpression(IExpression expression)
        {
            IExpression parentExpression = expression;

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Assignment)
            {
                parentExpression = parentExpression.InnerExpressions[0];
            }

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Argument)
            {
                parentExpression = parentExpression.InnerExpressions[0];
            }

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Argument)
            {
                parentExpression = parentExpression.InnerExpressions[0];
            }

            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.Creation)
            {
                parentExpression = parentExpression.InnerExpressions[0];

                if (parentExpression.Identifiers != null && parentExpression.Identifiers.Count > 0 &&
                    parentExpression.Identifiers.LastItem != null)
                {
                    if (parentExpression.Identifiers.LastItem.Name != null &&
                        parentExpression.Identifiers.LastItem.Name.Length == "SecurityAction".Length &&
                        string.Compare(parentExpression.Identifiers.LastItem.Name, "SecurityAction",
                        StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            // If the Creation step descended but its name did not match, this ElementAccess check
            // runs one level lower, on the children of that Creation node.
            if (parentExpression != null && parentExpression.InnerExpressions != null &&
                parentExpression.InnerExpressions.Count > 0 &&
                parentExpression.InnerExpressions[0].ExpressionType == ExpressionType.ElementAccess)
            {
                parentExpression = parentExpression.InnerExpressions[0];

                if (parentExpression.Identifiers != null && parentExpression.Identifiers.Count > 0 &&
                    parentExpression.Identifiers.LastItem != null)
                {
                    if (parentExpression.Identifiers.LastItem.Name != null &&
                        parentExpression.Identifiers.LastItem.Name.Length == "SecurityAction".Length &&
                        string.Compare(parentExpression.Identifiers.LastItem.Name, "SecurityAction",
                        StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when the method's declaring class, taken as an IClassInterface, inherits from
        /// either the IPermission or the IStackWalk interface looked up by the caller; a null
        /// method gives false.
        /// </summary>
        static bool IsImperativeSecurityMethod(TalreLio.CodeObjectModel.Reflection.IClassInterface permissionInterface,
            TalreLio.CodeObjectModel.Reflection.IClassInterface stackWalkInterface,
            TalreLio.CodeObjectModel.Reflection.IMethod method)
        {
            if (method != null && (ClassHelperProxy.IsInheritedFrom((method.Parent as TalreLio.CodeObjectModel.Reflection.IClassInterface),
                permissionInterface) || ClassHelperProxy.IsInheritedFrom((method.Parent as TalreLio.CodeObjectModel.Reflection.IClassInterface),
                stackWalkInterface)))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Normalises attribute argument text for searching and comparison. It requires non-null
        /// text, since IndexOf is called at once, and callers check for null first.
        /// </summary>
        static string TrimAttributeArguments(string argumentsText)
        {
            int firstCommaIndex = argumentsText.IndexOf(',');

            // Text is cut only when a comma appears after position zero, and the comma itself is
            // kept; with no comma, or a comma first, the whole text is kept.
            if (firstCommaIndex > 0)
                argumentsText = argumentsText.Substring(firstCommaIndex);

            // Every space is removed, including spaces inside string literals, so Read = "a b"
            // becomes Read="ab".
            argumentsText = argumentsText.Replace(" ", string.Empty);
            argumentsText = argumentsText.Replace("  ", string.Empty);
            argumentsText = argumentsText.Replace("   ", string.Empty);
            // Line breaks of either style and tabs are removed, so arguments spread over several
            // source lines compare the same as on one line.
            argumentsText = argumentsText.Replace(Environment.NewLine, string.Empty);
            argumentsText = argumentsText.Replace("\n", string.Empty);
            argumentsText = argumentsText.Replace("\r", string.Empty);
            argumentsText = argumentsText.Replace("\t", string.Empty);

            return argumentsText;
        }
    }
}
