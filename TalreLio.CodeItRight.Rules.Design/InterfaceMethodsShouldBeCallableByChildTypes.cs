/*
 * Implements a design rule that flags a method or property implementing an interface member inside
 * an unsealed public or protected class. It reports when that class has no public or protected
 * method or property of the same name, or, for a parameterless void Dispose, none named Close.
 * Check decides the violation, and the description properties build messages from the current
 * Element. Correct dispatches to one of two fixes. Correct_0 seals the containing type and strips
 * Virtual from its members. Correct_1 first checks for clashing overloads and less accessible
 * parameters, then inserts a protected virtual member from resource templates in C#, or makes the
 * member itself protected and virtual in other languages.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Text;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Rules.Design
{
    /// <summary>
    /// Overrides the rule-base members Check, Correct, ID, AvailableTargets and the description
    /// properties. IsDisposeMethod serves Check, while the other private helpers serve the two
    /// corrections.
    /// </summary>
    [Serializable]
    [CategoryAttribute("TalreLio.Design")]
    [ModificationDate("10/22/2010")]
    [FxCopMapping("Microsoft.Design", new[] {"CA1033:InterfaceMethodsShouldBeCallableByChildTypes"})]
    public class InterfaceMethodsShouldBeCallableByChildTypes : TalreLioDesignRuleBase
    {
        #region Constants and Fields

        private const string DisposeFullName = "System.IDisposable.Dispose";
        private const string TITLE = "Interface methods should be callable by child types";
        // The constructor copies severity, scopes and targets onto the rule. The targets limit the
        // rule to methods and properties, matching the IMemberInfo and IPropertyInfo tests used
        // throughout.
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.Method;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method | RuleTargets.Property;

        #endregion

        #region Properties

        // Lists the two fix choices in the same positions as Correct's indexes: entry 0 seals the
        // containing type, and entry 1 depends on the project language. An empty array is returned
        // when there is no element, it is not a member, it has no parent, or it has no project
        // file.
        public override string[] AutoCorrectionOptions
        {
            get
            {
                IElementInfo element = Element;
                if (element != null)
                {
                    IMemberInfo memberInfo = element as IMemberInfo;
                    if (memberInfo != null)
                    {
                        if (memberInfo.Parent != null)
                        {
                            // Noun used in the messages: properties say "property", and every
                            // other member says "method".
                            String ELEMENT_TYPE = "method";
                            if (memberInfo is IPropertyInfo)
                            {
                                ELEMENT_TYPE = "property";
                            }
                            IProjectFileInfo projectFileInfo = memberInfo.ProjectFile;
                            if (projectFileInfo != null)
                            {
                                // C# is assumed when the project file has no project, so the C#
                                // wording is the default.
                                ProjectInfoLanguage projectInfoLanguage = ProjectInfoLanguage.CSharp;
                                if (projectFileInfo.Project != null)
                                {
                                    projectInfoLanguage = projectFileInfo.Project.Language;
                                }
                                if (projectInfoLanguage == ProjectInfoLanguage.CSharp)
                                {
                                    // For C#, the second option describes a separate member
                                    // visible to derived types, which is what Correct_1 builds
                                    // through PrepareNewMemberText.
                                    return new[]
                                               {
                                                   String.Format(CultureInfo.InvariantCulture,
                                                                 "Change the type modifier to {0}",
                                                                 AmbienceProxy.ConvertModifiers(projectFileInfo,
                                                                                                MemberInfoModifiers.Sealed)),
                                                   String.Format(CultureInfo.InvariantCulture,
                                                                 "Add a new '{0}' {1} which is visible to derived types",
                                                                 memberInfo.DisplayName, ELEMENT_TYPE)
                                               };
                                }
                                else
                                {
                                    // Other languages get a modifier change instead, matching the
                                    // branch of Correct_1 that sets Protected and Virtual on the
                                    // member itself. The sealed keyword is rendered for the
                                    // project's language by ConvertModifiers.
                                    return new[]
                                               {
                                                   String.Format(CultureInfo.InvariantCulture,
                                                                 "Change the type modifier to {0}",
                                                                 AmbienceProxy.ConvertModifiers(projectFileInfo,
                                                                                                MemberInfoModifiers.Sealed)),
                                                   String.Format(CultureInfo.InvariantCulture,
                                                                 "Change the {0} modifier to Protected Overridable",
                                                                 ELEMENT_TYPE)
                                               };
                                }
                            }
                        }
                    }
                }
                return new String[0];
            }
        }

        // Returns true for a violation. A member qualifies only if it implements an interface,
        // either explicitly or through implementation identifiers, and its parent type is
        // unsealed, public or protected, and not a struct. Every other path falls through to
        // false.
        public override bool Check(IElementInfo element)
        {
            IMemberInfo memberInfo = element as IMemberInfo;
            if (memberInfo != null)
            {
                if (memberInfo.ExplicitInterfaceImplementationType != null
                    || memberInfo.InterfaceImplementationIdentifiers != null)
                {
                    if (memberInfo.Parent != null)
                    {
                        if (!memberInfo.Parent.IsSealed)
                        {
                            if (memberInfo.Parent.IsPublic || memberInfo.Parent.IsProtected)
                            {
                                // A struct can't be derived from, so no child type can be cut off
                                // from the member and the rule stays silent.
                                if (memberInfo.Parent is IStructInfo)
                                {
                                    return false;
                                }
                                String elementName = memberInfo.Name;
                                // The parent is fetched again as an IClassInterface from
                                // CodeElementFactory. Its InnerMembers are scanned below, and its
                                // IsSealed is tested a second time on that model.
                                IClassInterface parentInterface = CodeElementFactory.GetType(memberInfo.Parent) as IClassInterface;
                                // Name comparisons default to case-sensitive when no project is
                                // known. A case-insensitive project switches every comparison
                                // below to OrdinalIgnoreCase.
                                bool isCaseSensitive = true;
                                if (memberInfo.ProjectFile != null && memberInfo.ProjectFile.Project != null)
                                {
                                    isCaseSensitive = memberInfo.ProjectFile.Project.CaseSensitive;
                                }
                                if (parentInterface != null)
                                {
                                    if (!parentInterface.IsSealed)
                                    {
                                        // An unnamed member, a parent that is sealed in the
                                        // CodeElementFactory model, or a null member list all end
                                        // in no violation.
                                        if (!String.IsNullOrEmpty(elementName))
                                        {
                                            MemberCollection parentMembers = parentInterface.InnerMembers;
                                            if (parentMembers != null)
                                            {
                                                int memberCount = parentMembers.Count;
                                                // With zero or one parent member the loop is skipped
                                                // and execution reaches return true, so the rule
                                                // reports a violation.
                                                if (memberCount > 1)
                                                {
                                                    bool isDisposeMethod = false;
                                                    // Dispose detection runs only for methods. For
                                                    // properties isDisposeMethod stays false, so the
                                                    // Close test never applies.
                                                    if (memberInfo.IsMethodInfo)
                                                    {
                                                        isDisposeMethod = IsDisposeMethod(
                                                            CodeElementFactory.GetMethod(memberInfo as IMethodInfo),
                                                            isCaseSensitive
                                                            );
                                                    }
                                                    for (int memberIndex = 0; memberIndex < memberCount; memberIndex++)
                                                    {
                                                        IMember tmpMember = parentMembers[memberIndex];
                                                        if (tmpMember != null)
                                                        {
                                                            // Only public or protected methods and properties
                                                            // can serve as the alternative that child types
                                                            // call. Private members and members of other kinds
                                                            // are ignored.
                                                            if (tmpMember.IsPublic || tmpMember.IsProtected)
                                                            {
                                                                if (tmpMember is IMethod || tmpMember is IProperty)
                                                                {
                                                                    string tmpMemberName = tmpMember.Name;
                                                                    if (!String.IsNullOrEmpty(tmpMemberName))
                                                                    {
                                                                        // A visible member with the same name means derived
                                                                        // types already have something to call, so there is
                                                                        // no violation. If the member under test is itself
                                                                        // listed as public or protected, it matches its own
                                                                        // name here.
                                                                        if (tmpMemberName.Equals(elementName,
                                                                                                 isCaseSensitive
                                                                                                     ?
                                                                                                         StringComparison
                                                                                                         .Ordinal
                                                                                                     :
                                                                                                         StringComparison.
                                                                                                             OrdinalIgnoreCase
                                                                            ))
                                                                        {
                                                                            return false;
                                                                        }
                                                                        else
                                                                        {
                                                                            // For Dispose, a visible member named Close also
                                                                            // counts as the alternative. For example, a class
                                                                            // with an explicit IDisposable.Dispose and a public
                                                                            // Close is not reported.
                                                                            if (isDisposeMethod)
                                                                            {
                                                                                if (
                                                                                    tmpMemberName.Equals(
                                                                                        "Close",
                                                                                        isCaseSensitive
                                                                                            ?
                                                                                                StringComparison.Ordinal
                                                                                            :
                                                                                                StringComparison.
                                                                                                    OrdinalIgnoreCase
                                                                                        ))
                                                                                {
                                                                                    return false;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // No same-named member and no qualifying Close was
                                                // found, so the interface member is reported.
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
            return false;
        }

        // Option 0 seals the containing type. Before each refusal, SelectedCorrectionIndex is set
        // to 1, the index of the other option, and CirCorrectException is thrown. A non-member, or
        // a parent that is not ITypeMembersInfo, returns false without changes.
        private bool Correct_0(IElementInfo elementInfo)
        {
            IMemberInfo memberInfo = elementInfo as IMemberInfo;
            if (memberInfo != null)
            {
                ITypeMembersInfo parentTypeInfo = memberInfo.Parent as ITypeMembersInfo;
                if (parentTypeInfo != null)
                {
                    if (parentTypeInfo is IStructInfo)
                    {
                        SelectedCorrectionIndex = 1;
                        throw new CirCorrectException(
                            String.Format(CultureInfo.InvariantCulture, "Can't mark struct '{0}' as sealed.",
                                          parentTypeInfo.DisplayName));
                    }
                    // A sealed type can't be derived from, so existing derived types rule this
                    // option out; the check runs before any modifier is written.
                    if (RuleUtilities.IsAnyTypeDerivedFromType(parentTypeInfo))
                    {
                        SelectedCorrectionIndex = 1;
                        throw new CirCorrectException(String.Format(CultureInfo.InvariantCulture,
                                                                    "Can't mark type '{0}' as sealed because another type derived from the type.",
                                                                    parentTypeInfo.DisplayName));
                    }
                    // Protected members of a sealed type could not be reached by any derived type,
                    // so this option refuses rather than changing them.
                    if (ContainsProtectedMembers(parentTypeInfo))
                    {
                        SelectedCorrectionIndex = 1;
                        throw new CirCorrectException(String.Format(CultureInfo.InvariantCulture,
                                                                    "Can't mark type '{0}' as sealed because it contains protected members.",
                                                                    parentTypeInfo.DisplayName));
                    }
                    // The modifiers are copied, adjusted by SetAccessibilityModifiers with Sealed,
                    // and written back in one SetModifier call.
                    MemberInfoModifiers parentModifiers = parentTypeInfo.Modifiers;
                    RuleUtilities.SetAccessibilityModifiers(ref parentModifiers, MemberInfoModifiers.Sealed);
                    parentTypeInfo.SetModifier(parentModifiers);
                    IMemberInfo[] parentMemberInfos = parentTypeInfo.GetMembers();
                    if (parentMemberInfos != null)
                    {
                        foreach (IMemberInfo parentMemberInfo in parentMemberInfos)
                        {
                            if (parentMemberInfo != null)
                            {
                                if ((parentMemberInfo.IsVirtual))
                                {
                                    // A sealed type can't declare new virtual members. XOR flips
                                    // the flag, so it is applied only after IsVirtual is true,
                                    // where it removes Virtual.
                                    parentMemberInfo.SetModifier(parentMemberInfo.Modifiers ^ MemberInfoModifiers.Virtual);
                                }
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        // Option 1 either inserts a new accessible member (C#) or makes the existing member
        // protected and virtual (other languages). Both refusal checks run first and throw
        // CirCorrectException. Returns false when the element is not a member, the parent is not
        // ITypeMembersInfo, or the C# text comes back empty.
        private bool Correct_1(IElementInfo elementInfo)
        {
            IMemberInfo memberInfo = elementInfo as IMemberInfo;
            if (memberInfo != null)
            {
                IProjectFileInfo projectInfo = memberInfo.ProjectFile;
                ITypeMembersInfo parentTypeInfo = memberInfo.Parent as ITypeMembersInfo;
                if (parentTypeInfo != null)
                {
                    MemberInfoModifiers modifiers = memberInfo.Modifiers;
                    ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
                    // The member must have a project file, since projectInfo.Project is read
                    // directly.
                    if (projectInfo.Project != null)
                    {
                        language = projectInfo.Project.Language;
                    }
                    // Both refusal checks use the CodeElementFactory model of the member. If that
                    // model has none, they are skipped and the correction proceeds.
                    IMember member = CodeElementFactory.GetMember(memberInfo);
                    if (member != null)
                    {
                        // If the parent type or its chain of first base classes already holds a
                        // matching member other than this one, the correction stops with the
                        // overload message. ContainsBaseClassPublicMember defines what counts as
                        // matching.
                        if (ContainsBaseClassPublicMember(member.Parent, member, memberInfo.CaseSensitive))
                        {
                            throw new CirCorrectException("The method has overloads – can’t introduce breaking change.");
                        }
                        IMethod method = member as IMethod;
                        // A protected virtual method taking a private or internal parameter type
                        // would break C# accessibility consistency, so such methods are refused.
                        // Properties skip this test.
                        if ((method != null) && (IsInconsistentAccessibility(method)))
                        {
                            throw new CirCorrectException("Parameter type is less accessible than method.");
                        }
                    }
                    if (language == ProjectInfoLanguage.CSharp)
                    {
                        // An empty result, such as for an implicit implementation with no explicit
                        // interface type, makes the method return false with nothing inserted.
                        string newMemberText = PrepareNewMemberText(projectInfo, parentTypeInfo, memberInfo);
                        if (newMemberText != null && newMemberText.Length > 0)
                        {
                            // The original member is passed to InsertMember together with the
                            // generated text. The member's own modifiers are not touched on this
                            // path.
                            parentTypeInfo.InsertMember(memberInfo, projectInfo, newMemberText);
                            return true;
                        }
                    }
                    else
                    {
                        // Non-C# projects change the member in place: Virtual and Protected are
                        // applied through SetAccessibilityModifiers to the member's own modifiers.
                        RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Virtual | MemberInfoModifiers.Protected);
                        memberInfo.SetModifier(modifiers);
                        return true;
                    }
                }
            }
            return false;
        }

        // Copies the constant title, severity, targets and scopes onto the base rule. Targets is
        // read through the virtual AvailableTargets property rather than the constant, so an
        // override of that property decides the initial targets.
        public InterfaceMethodsShouldBeCallableByChildTypes()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #endregion

        public override string ID
        {
            get { return "DE00020"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        // Builds the fix text from the shared design-rule resources: template 0 for C# and
        // template 1 otherwise. Each receives the parent's full name, the member name, the
        // rendered sealed keyword and the element noun. Returns an empty string when there is no
        // member, parent or project file.
        public override string CorrectDescription
        {
            get
            {
                IElementInfo element = Element;
                if (element != null)
                {
                    IMemberInfo memberInfo = element as IMemberInfo;
                    if (memberInfo != null)
                    {
                        if (memberInfo.Parent != null)
                        {
                            IProjectFileInfo projectFileInfo = memberInfo.ProjectFile;
                            if (projectFileInfo != null)
                            {
                                String ELEMENT_TYPE = "method";
                                if (memberInfo is IPropertyInfo)
                                {
                                    ELEMENT_TYPE = "property";
                                }
                                ProjectInfoLanguage projectInfoLanguage = ProjectInfoLanguage.CSharp;
                                if (projectFileInfo.Project != null)
                                {
                                    projectInfoLanguage = projectFileInfo.Project.Language;
                                }
                                if (projectInfoLanguage == ProjectInfoLanguage.CSharp)
                                {
                                    return GetDesignRulesFixDescription(0, 
                                        memberInfo.Parent.FullyQualifiedName,
                                        memberInfo.DisplayName,
                                        AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Sealed),
                                        ELEMENT_TYPE);
                                }
                                else
                                {
                                    // Arguments go in a different order than in the C# call:
                                    // parent name, sealed keyword, noun, then member name.
                                    return GetDesignRulesFixDescription(1,
                                        memberInfo.Parent.FullyQualifiedName,
                                        AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Sealed),
                                        ELEMENT_TYPE,
                                        memberInfo.DisplayName);
                                }
                            }
                        }
                    }
                }
                return String.Empty;
            }
        }

        // Message naming the parent's full name, the member, and whether it is a method or
        // property. Unlike CorrectDescription, it needs only a parent, not a project file.
        public override string ViolationDescription
        {
            get
            {
                IElementInfo element = Element;
                if (element != null)
                {
                    IMemberInfo memberInfo = element as IMemberInfo;
                    if (memberInfo != null)
                    {
                        if (memberInfo.Parent != null)
                        {
                            string ELEMENT_TYPE = "method";
                            if (memberInfo is IPropertyInfo)
                            {
                                ELEMENT_TYPE = "property";
                            }
                            return GetDesignRulesViolationDescription(memberInfo.Parent.FullyQualifiedName,
                                                                      memberInfo.DisplayName, ELEMENT_TYPE);
                        }
                    }
                }
                return String.Empty;
            }
        }

        // Runs the base Correct first, then sends index 0 to Correct_0 and index 1 to Correct_1
        // against the current Element. Any other index does nothing and returns false. The indexes
        // follow the order of AutoCorrectionOptions.
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            switch (correctionOptionIndex)
            {
                case 0:
                    return Correct_0(Element);

                case 1:
                    return Correct_1(Element);

                default:
                    return false;
            }
        }

        // True for an instance method named Dispose that has no parameters and returns void. A
        // null parameter collection counts as no parameters, and a null return type counts as
        // void. Name and type comparisons follow the project's case sensitivity, so "dispose"
        // matches in a case-insensitive project.
        private static bool IsDisposeMethod(IMethod method, bool isCaseSensitive)
        {
            if (method != null && !method.IsStatic)
            {
                ParameterCollection methodParameters = method.Parameters;
                if (methodParameters == null || methodParameters.Count == 0)
                {
                    StringComparison comparison = isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                    string methodName = method.Name;
                    // The length test rejects early before the string comparison. For example,
                    // "Disposed" (8 characters) fails it against "Dispose" (7).
                    if (methodName != null && methodName.Length == "Dispose".Length)
                    {
                        if (String.Compare(methodName, "Dispose", comparison) == 0)
                        {
                            if (method.ReturnType == null
                                || String.Compare(method.ReturnType.FullyQualifiedName, "System.Void", comparison) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        // Builds the C# source of the new member for Correct_1 from templates in the Design rules
        // string resources. Text is produced only when the member has an explicit interface type
        // and a declaration identifier and the project is C#. Otherwise the result is an empty
        // string.
        private string PrepareNewMemberText(IProjectFileInfo projectFileInfo, ITypeMembersInfo typeInfo, IMemberInfo memberInfo)
        {
            ProjectInfoLanguage language = ProjectInfoLanguage.CSharp;
            if (projectFileInfo.Project != null)
            {
                language = projectFileInfo.Project.Language;
            }
            // The resource base name and the template keys read below must exist in this assembly.
            // GetString returns null for a missing key, and String.Format then throws
            // ArgumentNullException.
            ResourceManager resourceManager = new ResourceManager("TalreLio.CodeItRight.Rules.Design.Resources.Strings", GetType().Assembly);
            StringBuilder propertiesString = new StringBuilder();
            IMember member = CodeElementFactory.GetMember(memberInfo);
            if (member != null && member.ExplicitDeclarationInterfaceType != null && member.DeclarationIdentifier != null)
            {
                // The explicit interface type is rendered as source text for the project's
                // language, using the member's unit and project name when they are available.
                string interfaceFullyQualifiedName = AmbienceProxy.Convert(
                    (member.Unit != null && member.Unit.Project != null) ? member.Unit.Project.Name : null,
                    projectFileInfo.FullName,
                    member.ExplicitDeclarationInterfaceType,
                    member.Unit
                    );
                // Only the text before the last '.' is kept. For example, "A.B.C" becomes "A.B",
                // and a name without '.' is used as is.
                int lastPointIndex = interfaceFullyQualifiedName.LastIndexOf('.');
                if (lastPointIndex >= 0)
                {
                    interfaceFullyQualifiedName = interfaceFullyQualifiedName.Substring(0, lastPointIndex);
                }
                // Built for properties too, where it is empty, though only the method template
                // uses it.
                string parameterText = GetParameterText(language, member as IMethod);
                if (language.Equals(ProjectInfoLanguage.CSharp))
                {
                    if (member is IMethod)
                    {
                        // The declaration region is cloned, and the clone's start is moved to the
                        // identifier. The text read therefore spans from the member name to the
                        // end of the declaration.
                        IRegion memberRegion = member.DeclarationRegion.Clone();
                        memberRegion.StartLine = member.DeclarationIdentifier.Region.StartLine;
                        memberRegion.StartColumn = member.DeclarationIdentifier.Region.StartColumn;
                        memberRegion.StartOffset = member.DeclarationIdentifier.Region.StartOffset;
                        string methodBodyContent = FileUtilityServiceProxy.GetProjectFileRegionContent(
                            member.ProjectFile, memberRegion);
                        if (methodBodyContent != null && methodBodyContent.Length > 0)
                        {
                            string csMethodString = resourceManager.GetString(
                                "InterfaceMethodsShouldBeCallableByChildTypesCSharpMethodString");
                            // Template arguments, in order: new modifiers, return type, the
                            // extracted declaration text, "return" unless the type is System.Void,
                            // the trimmed interface name, the identifier name, and the call
                            // arguments. A null return type still yields "return".
                            propertiesString.Append(String.Format(CultureInfo.InvariantCulture,
                                csMethodString,
                                GetModifierString(projectFileInfo, memberInfo),
                                AmbienceProxy.Convert(
                                    (member.Unit != null && member.Unit.Project != null) ? member.Unit.Project.Name : null,
                                    projectFileInfo.FullName,
                                    member.ReturnType,
                                    member.Unit
                                    ),
                                methodBodyContent,
                                (member.ReturnType != null && member.ReturnType.FullyQualifiedName == "System.Void") ? String.Empty : "return",
                                interfaceFullyQualifiedName,
                                member.DeclarationIdentifier.Name,
                                parameterText
                                ));
                        }
                    }
                    else
                    {
                        IProperty memberProperty = member as IProperty;
                        if (memberProperty != null)
                        {
                            // A property with an empty name appends nothing, so the result stays
                            // empty and Correct_1 returns false.
                            string originalPropertyName = member.DeclarationIdentifier.Name;
                            if (originalPropertyName != null && originalPropertyName.Length > 0)
                            {
                                string getDeclaration = null;
                                string setDeclaration = null;
                                // Accessor text is built only for the accessors the property has.
                                // A missing accessor becomes an empty string in the property
                                // template.
                                if (memberProperty.CanGet)
                                {
                                    string csPropertyGetString = resourceManager.GetString(
                                        "InterfaceMethodsShouldBeCallableByChildTypesCSharpPropertyGetString");
                                    getDeclaration = String.Format(CultureInfo.InvariantCulture, csPropertyGetString,
                                        interfaceFullyQualifiedName,
                                        member.DeclarationIdentifier.Name);
                                }
                                if (memberProperty.CanSet)
                                {
                                    string csPropertySetString = resourceManager.GetString(
                                        "InterfaceMethodsShouldBeCallableByChildTypesCSharpPropertySetString");
                                    setDeclaration = String.Format(CultureInfo.InvariantCulture, csPropertySetString,
                                        interfaceFullyQualifiedName,
                                        member.DeclarationIdentifier.Name);
                                }
                                string csPropertyString = resourceManager.GetString(
                                    "InterfaceMethodsShouldBeCallableByChildTypesCSharpPropertyString");
                                // Property template arguments: new modifiers, property type,
                                // original name, then the getter and setter text.
                                propertiesString.Append(String.Format(CultureInfo.InvariantCulture, csPropertyString,
                                    GetModifierString(projectFileInfo, memberInfo),
                                    AmbienceProxy.Convert(
                                        (member.Unit != null && member.Unit.Project != null) ? member.Unit.Project.Name : null,
                                        projectFileInfo.FullName,
                                        member.ReturnType,
                                        member.Unit),
                                    originalPropertyName,
                                    (getDeclaration != null) ? getDeclaration : String.Empty,
                                    (setDeclaration != null) ? setDeclaration : String.Empty
                                    ));
                            }
                        }
                    }
                }
            }
            return propertiesString.ToString();
        }

        // Renders the member's modifiers after applying Virtual and Protected with
        // SetAccessibilityModifiers, giving the modifiers for the inserted member. The enum is
        // adjusted in a local copy, so the member's own modifiers stay as they are.
        private static string GetModifierString(IProjectFileInfo projectFileInfo, IMemberInfo memberInfo)
        {
            MemberInfoModifiers newModifiers = memberInfo.Modifiers;
            RuleUtilities.SetAccessibilityModifiers(ref newModifiers, MemberInfoModifiers.Virtual | MemberInfoModifiers.Protected);
            return AmbienceProxy.ConvertModifiers(projectFileInfo, newModifiers);
        }

        // Builds the argument list used to call the new member, for example "(out a, ref b, c)".
        // Only C# gets out and ref keywords. Returns an empty string for a property, so
        // property templates get no parentheses.
        private static string GetParameterText(ProjectInfoLanguage language, IMethod method)
        {
            StringBuilder resultMethodParameters = new StringBuilder();
            if (method != null)
            {
                resultMethodParameters.Append("(");
                ParameterCollection methodParameters = method.Parameters;
                int methodParameterCount = methodParameters.Count;
                for (int paramIndex = 0; paramIndex < methodParameterCount; paramIndex++)
                {
                    IParameter parameter = methodParameters[paramIndex];
                    if (language.Equals(ProjectInfoLanguage.CSharp))
                    {
                        // Out is tested before ref, so a parameter flagged as both is written with
                        // out.
                        if (parameter.IsOut)
                        {
                            resultMethodParameters.Append("out ");
                        }
                        else if (parameter.IsRef)
                        {
                            resultMethodParameters.Append("ref ");
                        }
                        else if (parameter.IsParams)
                        {
                            // A params array is passed by name with no keyword at the call site.
                        }
                    }
                    resultMethodParameters.Append(parameter.Name);
                    // The separator goes after every argument but the last, so three parameters a,
                    // b and c give "(a, b, c)".
                    if (paramIndex < methodParameterCount - 1)
                    {
                        resultMethodParameters.Append(", ");
                    }
                }
                resultMethodParameters.Append(")");
            }
            return resultMethodParameters.ToString();
        }

        // Returns true when a conflicting member exists. It first looks for any member of this
        // type, taken from InnerMembers filtered by the member, other than the member itself.
        // After the parser service refreshes base types and members, it checks the first base
        // class with the stricter overload, then recurses up that class's chain. Only
        // BaseClasses[0] is followed at each level.
        private bool ContainsBaseClassPublicMember(IType type, IMember member, bool isCaseSensitive)
        {
            IClassInterface typeInterface = type as IClassInterface;
            if (typeInterface != null)
            {
                // At this level, any entry returned by Filter other than the member itself counts,
                // without the privacy, interface and arity tests of the other overload.
                MemberCollection members = typeInterface.InnerMembers.Filter(member, isCaseSensitive);
                int memberCount = members.Count;
                for (int i = 0; i < memberCount; i++)
                {
                    IMember tmpMember = members[i];
                    if (!tmpMember.Equals(member))
                    {
                        return true;
                    }
                }
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof (IParserService));
                // The base types and members are refreshed through the parser service before
                // BaseClasses is read below.
                parserService.UpdateClassInterfaceBaseTypesAndMembers(typeInterface, isCaseSensitive, true);
                ClassCollection baseClasses = typeInterface.BaseClasses;
                if (baseClasses != null && baseClasses.Count > 0)
                {
                    IClassInterface firstBaseClass = baseClasses[0];
                    if (firstBaseClass != null && firstBaseClass.InnerMembers != null)
                    {
                        members = firstBaseClass.InnerMembers.Filter(member, isCaseSensitive);
                        if (ContainsBaseClassPublicMember(members, member))
                        {
                            return true;
                        }
                        else if (firstBaseClass.BaseClasses != null 
                            && firstBaseClass.BaseClasses.Count > 0 
                            && ContainsBaseClassPublicMember(firstBaseClass.BaseClasses[0], member, isCaseSensitive))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        // Looks through one base class's filtered members for a visible method with the same
        // number of parameters as the current member. A candidate is skipped if it is the member
        // itself, private, interface content, or an implementation of the current member. For a
        // property the count is 0, and only methods can match. For example, current Save(int)
        // against a base public Save(string) gives 1 == 1 and returns true.
        private bool ContainsBaseClassPublicMember(MemberCollection members, IMember currentMember)
        {
            if (members != null)
            {
                int methodParameterCount = 0;
                IMethod currentMethod = currentMember as IMethod;
                if ((currentMethod != null) && (currentMethod.Parameters != null))
                {
                    methodParameterCount = currentMethod.Parameters.Count;
                }
                int memberCount = members.Count;
                for (int memberIndex = 0; memberIndex < memberCount; memberIndex++)
                {
                    IMember tmpMember = members[memberIndex];
                    if (!tmpMember.Equals(currentMember))
                    {
                        if (!tmpMember.IsPrivate)
                        {
                            if (!tmpMember.InterfaceContent)
                            {
                                if (!IsMethodImplementsMember(tmpMember, currentMember))
                                {
                                    IMethod tmpMethod = tmpMember as IMethod;
                                    if ((tmpMethod != null) && (tmpMethod.Parameters != null)
                                        && (tmpMethod.Parameters.Count == methodParameterCount))
                                    {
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

        // True when the member lists currentMember among the interface members it implements.
        // Entries are compared with ==, not with the Equals calls used elsewhere in this class.
        private bool IsMethodImplementsMember(IMember member, IMember currentMember)
        {
            MemberCollection interfaceMembers = member.ImplementInterfaceMembers;
            if (interfaceMembers != null)
            {
                int memberCount = interfaceMembers.Count;
                for (int i = 0; i < memberCount; i++)
                {
                    if (interfaceMembers[i] == currentMember)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // Reports whether any parameter's type resolves to a private or internal class. Each type
        // is resolved with FindType in the context of the parent type's declaration from the
        // method's own file, honoring the project's case sensitivity. Types that don't resolve are
        // skipped, and a method with no parameters returns false.
        private bool IsInconsistentAccessibility(IMethod method)
        {
            ParameterCollection methodParameters = method.Parameters;
            if (methodParameters != null)
            {
                int parameterCount = methodParameters.Count;
                if (parameterCount > 0)
                {
                    bool isCaseSensitive = true;
                    ITypeDeclaration typeDeclaration = null;
                    IProjectFile projectFile = method.ProjectFile;
                    if (projectFile != null && projectFile.Project != null)
                    {
                        isCaseSensitive = projectFile.Project.CaseSensitive;
                    }
                    IType parentType = method.Parent;
                    if (parentType != null && projectFile != null
                        && parentType.TypeDeclarations != null && parentType.TypeDeclarations.Count > 0)
                    {
                        // TypeDeclarations is indexed by file full name, which picks the
                        // declaration belonging to the method's file.
                        typeDeclaration = parentType.TypeDeclarations[projectFile.FullName];
                    }
                    for (int paramIndex = 0; paramIndex < parameterCount; paramIndex++)
                    {
                        IReturnType parameterType = methodParameters[paramIndex].ReturnType;
                        if (parameterType != null)
                        {
                            IClassBase foundType = parameterType.FindType(typeDeclaration, method, isCaseSensitive, false);
                            if (foundType != null)
                            {
                                if (foundType.IsPrivate || foundType.IsInternal)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        // Scans the members returned by GetMembers; the first protected one ends the scan with
        // true. A null array, or no protected member, gives false.
        private bool ContainsProtectedMembers(ITypeMembersInfo typeInfo)
        {
            IMemberInfo[] members = typeInfo.GetMembers();
            if (members != null)
            {
                foreach (IMemberInfo memberInfo in members)
                {
                    if (memberInfo != null)
                    {
                        if (memberInfo.IsProtected)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
