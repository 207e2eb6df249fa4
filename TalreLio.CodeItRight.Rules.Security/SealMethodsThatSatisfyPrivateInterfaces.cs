namespace TalreLio.CodeItRight.Rules.Security
{
    using System;
    using System.Globalization;
    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Core;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Core.Utils;
    using TalreLio.CodeItRight.Sdk.Utils;

    /// <summary>
    /// A publicly visible virtual member implements an internal interface method.
    /// </summary>
    [CategoryAttribute("TalreLio.Security")]
    [FxCopMapping("Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces")]
    [ModificationDate("10/22/2010")]
    [Serializable]
    public class SealMethodsThatSatisfyPrivateInterfaces : TalreLioSecurityRuleBase
    {
        #region Fields

        // Rule static info
        private const string TITLE = @"Seal methods that satisfy private interfaces";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        /// <summary>
        /// The rule is scoped only to internality and binary compatibility.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.InternalityBinaryCompatibility;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class | RuleTargets.Structure;

        private IMethodInfo _methodInfo;
        #endregion

        #region Properties

        /// <summary>
        /// The auto-correction options are retrieved from this property.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (this.Element != null)
                {
                    ITypeInfo typeInfo = this.Element as ITypeInfo;
                    if (typeInfo != null && _methodInfo != null)
                    {
                        IProjectFileInfo projectFile = _methodInfo.ProjectFile;
                        if (projectFile != null)
                        {
                            return new string[]
                                {
                                    @"Change the type modifier to " + AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.SealedKeyword),
                                    @"Change the type modifier to " + AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.InternalKeyword),
                                    @"Implement the method without using " + AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.NewKeyword) + " modifier"
                                };
                        }
                    }
                }
                return new string[0];
            }
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// The rule engine calls this method to check if the given <paramref name="element" />
        /// is violation of the rule.
        /// </summary>
        /// <param name="element">The code model element that needs to be checked for rule violation.</param>
        /// <returns>True if the item is violating the rule, false otherwise.</returns>
        public override bool Check(IElementInfo element)
        {
            ITypeMembersInfo typeInfo = element as ITypeMembersInfo;
            // Sealed types are skipped because no derived type can override their virtual methods,
            // and the member scan runs only when an internal interface appears among the base
            // types.
            if (typeInfo != null && !typeInfo.IsSealed && IsImplementsNonPublicInterfaces(typeInfo))
            {
                IMemberInfo[] members = typeInfo.GetMembers();
                if (members != null)
                {
                    foreach (IMemberInfo memberInfo in members)
                    {
                        IMethodInfo methodInfo = memberInfo as IMethodInfo;
                        // Only public, virtual, non-constructor methods that implicitly implement
                        // an interface can be reached and overridden from outside the assembly.
                        if (methodInfo != null && !methodInfo.IsConstructor &&
                            methodInfo.IsPublic && methodInfo.IsVirtual &&
                            methodInfo.ExplicitInterfaceImplementationType == null)
                        {
                            IMemberInfo[] baseMethods = RuleUtilities.GetBaseMethods(methodInfo);
                            if (baseMethods != null)
                            {
                                foreach (IMemberInfo member in baseMethods)
                                {
                                    IMethodInfo baseMethodInfo = member as IMethodInfo;
                                    // A type that cannot be instantiated is exempt.
                                    // IsCreatableType is called for each matching base method, so
                                    // it can run more than once for a single type.
                                    if (baseMethodInfo != null && baseMethodInfo.Parent.IsInternal &&
                                        baseMethodInfo.Parent.ClassType == ClassInfoType.Interface &&
                                        IsCreatableType(typeInfo))
                                    {

                                        // Only the first matching method is stored and shown, and
                                        // later matches are ignored until that one is fixed.
                                        _methodInfo = methodInfo;
                                        SetDisplayedElement(methodInfo);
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

        #endregion

        #region Correction Functions

        // Context: any type with modifiers "internal-overridable-virtual"  + methods with modifiers "implement".
        // Change: seal type and remove the virtual modifier of its virtual members.
        private bool Correct_0(IElementInfo elementInfo)
        {
            ITypeMembersInfo typeInfo = elementInfo as ITypeMembersInfo;
            if (typeInfo != null)
            {
                // Sealing would break any type that derives from this one, so the correction
                // throws instead of changing the code.
                if (RuleUtilities.IsAnyTypeDerivedFromType(typeInfo))
                {
                    throw new CirCorrectException(string.Format(CultureInfo.InvariantCulture,
                        @"Can't mark type '{0}' as sealed because another type derived from the type.",
                        typeInfo.DisplayName));
                }
                MemberInfoModifiers modifiers = typeInfo.Modifiers;
                RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.SealedKeyword);
                typeInfo.SetModifier(modifiers);

                IMemberInfo[] members = typeInfo.GetMembers();
                if (members != null)
                {
                    foreach (IMemberInfo memberInfo in members)
                    {
                        if (memberInfo != null && memberInfo.IsVirtual)
                        {
                            // A sealed type cannot declare virtual members, so "virtual" is removed
                            // from every virtual member and not only from the flagged one.
                            memberInfo.SetModifier(memberInfo.Modifiers & ~MemberInfoModifiers.Virtual);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        // Context: public non virtual type + public virtual method that implements private interface.
        // Change: make type internal.
        private bool Correct_1(IElementInfo elementInfo)
        {
            ITypeInfo typeInfo = elementInfo as ITypeInfo;
            if (typeInfo != null)
            {
                MemberInfoModifiers modifiers = typeInfo.Modifiers;
                // The type accessibility becomes internal, which hides the public virtual method
                // from other assemblies.
                RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.InternalKeyword);
                typeInfo.SetModifier(modifiers);

                return true;
            }

            return false;
        }

        // Context: public non virtual type + public virtual method that implements private interface.
        // Change: remove the new and virtual modifiers of the type method.
        private bool Correct_2(IElementInfo elementInfo)
        {
            if (_methodInfo != null)
            {
                // The flagged method keeps its other modifiers but loses "new" and "virtual".
                _methodInfo.SetModifier(_methodInfo.Modifiers & ~(MemberInfoModifiers.NewKeyword | MemberInfoModifiers.Virtual));
                return true;
            }

            return false;
        }

        #endregion

        #region .ctor

        /// <summary>
        /// Constructor.
        /// </summary>
        public SealMethodsThatSatisfyPrivateInterfaces()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = this.AvailableTargets;
            this.Scopes = SCOPES;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Returns the unique ID for the rule.
        /// </summary>
        public override string ID
        {
            get { return "SE00004"; }
        }

        /// <summary>
        /// Gets the available rule targets.
        /// </summary>
        /// <value>A combination of <see cref="RuleTargets"/> enumeration values that represent the
        /// available rule targets of the rule.</value>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Gets the violation description for the rule against <see cref="Element"/>.
        /// </summary>
        /// <value>A string that represents the description of problem.</value>
        public override string ViolationDescription
        {
            get
            {
                if (this.Element != null)
                {
                    ITypeInfo typeInfo = this.Element as ITypeInfo;
                    if (typeInfo != null && _methodInfo != null)
                    {
                        IProjectFileInfo projectFile = _methodInfo.ProjectFile;
                        if (projectFile != null)
                        {
                            return GetSecurityRulesViolationDescription(new object[]
                                {
                                    typeInfo.DisplayName,
                                    _methodInfo.DisplayName,
                                    AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.InternalKeyword)
                                });
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a detailed description for the correct action.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (this.Element != null)
                {
                    ITypeInfo typeInfo = this.Element as ITypeInfo;
                    if (typeInfo != null && _methodInfo != null)
                    {
                        IProjectFileInfo projectFile = _methodInfo.ProjectFile;
                        if (projectFile != null)
                        {
                            return GetSecurityRulesFixDescription(new object[]
                                {
                                    typeInfo.DisplayName,
                                    _methodInfo.DisplayName,
                                    AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.SealedKeyword),
                                    AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.InternalKeyword),
                                    AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.NewKeyword)
                                });
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Corrects the rule violation. 
        /// </summary>
        /// <param name="correctionOptionIndex">Index of correction option.</param>
        /// <returns>True if correction is successful.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base correction runs first for every index, and indexes outside 0 to 2 return
            // false.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return this.Correct_0(this.Element);
                case 1:
                    return this.Correct_1(this.Element);
                case 2:
                    return this.Correct_2(this.Element);
                default:
                    break;
            }

            return false;
        }
        #endregion

        #region Helper Functions

        // Return true if type has at least one public or protected constructor.
        private static bool IsCreatableType(ITypeMembersInfo typeInfo)
        {
            // Any public or protected constructor makes the type creatable. Only private or
            // internal constructors make it non-creatable. A type with no declared constructor
            // gets the default one, so it is treated as creatable.
            bool foundNonPrivateConstructor = false;
            bool foundPrivateConstructor = false;
            IMemberInfo[] members = typeInfo.GetMembers();
            if (members != null)
            {
                foreach (IMemberInfo member in members)
                {
                    IMethodInfo methodInfo = member as IMethodInfo;
                    if (methodInfo != null && methodInfo.IsConstructor)
                    {
                        if (methodInfo.IsPublic || methodInfo.IsProtected)
                        {
                            foundNonPrivateConstructor = true;
                        }
                        else
                        {
                            foundPrivateConstructor = true;
                        }
                    }
                }
            }
            if (foundNonPrivateConstructor)
            {
                return true;
            }
            if (foundPrivateConstructor)
            {
                return false;
            }
            return true;
        }

        // Return true if type implements at least one non-public (internal) interface.
        private static bool IsImplementsNonPublicInterfaces(ITypeMembersInfo typeInfo)
        {
            if (typeInfo != null)
            {
                // Only the base types that this call returns are checked, and each one must itself
                // be an internal interface.
                ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
                if (baseTypes != null)
                {
                    foreach (ITypeInfo baseType in baseTypes)
                    {
                        ITypeMembersInfo baseTypeInfo = baseType as ITypeMembersInfo;
                        if (baseTypeInfo != null && baseTypeInfo.ClassType == ClassInfoType.Interface && baseTypeInfo.IsInternal)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
