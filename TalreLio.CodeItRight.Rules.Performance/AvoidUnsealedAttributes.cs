/*
 * Flags classes that derive from System.Attribute and are neither sealed nor abstract, and offers
 * two fixes chosen by index. Check decides whether an element violates the rule. The description
 * properties and the option labels all read the same Element and render modifier keywords through
 * its first project file. Correct runs the base Correct first, then sends index 0 to sealing the
 * type and index 1 to making it public, so the order of AutoCorrectionOptions must match those
 * indexes.
 */
namespace TalreLio.CodeItRight.Rules.Performance
{
    using System;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeItRight.Sdk.Utils;
    using TalreLio.CodeItRight.Sdk.Core.Utils;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;

    [Serializable]
    [ModificationDate("10/22/2010")]
    [FxCopMapping("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes")]
    [Category("TalreLio.Performance")]
    public class AvoidUnsealedAttributes : TalreLioPerformanceRuleBase
    {
        #region Constructor

        private const string TITLE = "Avoid unsealed attributes";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        private const RuleScopes SCOPES = RuleScopes.Public;
        private const string CATEGORY = "Performance";
        /// <summary>
        /// Only classes are targeted; AvailableTargets returns this value, and the constructor
        /// copies it into Targets.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

        #endregion

        public override string[] AutoCorrectionOptions
        {
            get
            {
                // When there is no element, the element is not a type, or the type has no project
                // files, the empty array at the end is returned and no fix is offered.
                if (this.Element != null)
                {
                    ITypeInfo type = this.Element as ITypeInfo;
                    if (type != null)
                    {
                        IProjectFileInfo[] projectFileInfos = type.GetProjectFiles();
                        if (projectFileInfos != null && projectFileInfos.Length > 0)
                        {
                            // Entry 0 must stay the sealed option and entry 1 the public option,
                            // because Correct maps indexes to Correct_0 and Correct_1 in that
                            // order.
                            return new string[] {
                                "Change type modifier to " + AmbienceProxy.ConvertModifiers(projectFileInfos[0], MemberInfoModifiers.Sealed),
                                "Change type modifier to " + AmbienceProxy.ConvertModifiers(projectFileInfos[0], MemberInfoModifiers.Public)
                                };
                        }
                    }
                }

                return new string[] { };
            }
        }

        public override bool Check(IElementInfo element)
        {
            ITypeInfo typeInfo = element as ITypeInfo;
            // Abstract types are skipped because C# does not allow a class to be both abstract and
            // sealed. A null or non-type element falls through to false.
            if (typeInfo != null &&
                typeInfo.IsAssignableFrom("System.Attribute") &&
                !typeInfo.IsSealed &&
                !typeInfo.IsAbstract)
            {
                return true;
            }
            return false;
        }

        #region Actions

        private bool Correct_0(IElementInfo elementInfo)
        {
            ITypeInfo typeInfo = elementInfo as ITypeInfo;
            if (typeInfo != null)
            {
                // Sealing a type that other types derive from would break those types, so the fix
                // throws instead of returning false. The exception passes up through Correct to
                // its caller.
                if (RuleUtilities.IsAnyTypeDerivedFromType(typeInfo))
                {
                    throw new CirCorrectException("Can't change type modifier to sealed because there are types derived from the type.");
                }

                // The modifiers are copied into a local, adjusted by reference, and only take
                // effect when SetModifier writes them back.
                MemberInfoModifiers modifier = typeInfo.Modifiers;
                // Whether this keeps the type's other modifiers depends on
                // SetAccessibilityModifiers.
                RuleUtilities.SetAccessibilityModifiers(ref modifier, MemberInfoModifiers.Sealed);
                typeInfo.SetModifier(modifier);
                return true;
            }
            return false;
        }
        private bool Correct_1(IElementInfo elementInfo)
        {
            ITypeInfo typeInfo = elementInfo as ITypeInfo;
            if (typeInfo != null)
            {
                MemberInfoModifiers modifier = typeInfo.Modifiers;
                RuleUtilities.SetAccessibilityModifiers(ref modifier, MemberInfoModifiers.Public);
                typeInfo.SetModifier(modifier);
                return true;
            }
            return false;
        }

        #endregion

        public AvoidUnsealedAttributes()
            : base()
        {
            // Targets is set from the virtual AvailableTargets rather than the constant, so a
            // derived class that overrides AvailableTargets changes what is targeted.
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            this.Scopes = SCOPES;
        }

        #region RuleBase Members

        /// <summary>
        /// The Id of this rule. No naming restrictions, though the name should be unique.
        /// </summary>
        public override string ID
        {
            get { return "PE00007"; }
        }

        /// <summary>
        /// Gets or sets the targets of the rule.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Returns a violation description template that defines the violation. If the nature of the violation depends on captures,
        /// use {} brackets with provided index of a capture; e.g. A method {0}() violates...
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                if (this.Element != null)
                {
                    ITypeInfo type = this.Element as ITypeInfo;
                    if (type != null)
                    {
                        IProjectFileInfo[] projectFileInfos = type.GetProjectFiles();
                        if (projectFileInfos != null && projectFileInfos.Length > 0)
                        {
                            // The captures are the type name, then the public keyword, then the
                            // sealed keyword, so the resource template's {0}, {1} and {2} must
                            // follow this order.
                            return GetPerformanceRulesViolationDescription(
                                type.Name,
                                AmbienceProxy.ConvertModifiers(projectFileInfos[0], MemberInfoModifiers.Public),
                                AmbienceProxy.ConvertModifiers(projectFileInfos[0], MemberInfoModifiers.Sealed)
                                );
                        }
                    }
                }
                // This also covers a type with no project files. In that case no keyword can be
                // rendered, so no description is produced.
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns a Correction template that defines the Correction strategy for a violation. You can use Captures in the same
        /// manner that you use them in the ViolationDescription property.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (this.Element != null)
                {
                    ITypeInfo type = this.Element as ITypeInfo;
                    if (type != null)
                    {
                        IProjectFileInfo[] projectFileInfos = type.GetProjectFiles();
                        if (projectFileInfos != null && projectFileInfos.Length > 0)
                        {
                            // The fix template gets the sealed keyword before the public keyword,
                            // the reverse of the violation template's order. The two resource
                            // files must place their captures to match.
                            return GetPerformanceRulesFixDescription(
                                type.Name,
                                AmbienceProxy.ConvertModifiers(projectFileInfos[0], MemberInfoModifiers.Sealed),
                                AmbienceProxy.ConvertModifiers(projectFileInfos[0], MemberInfoModifiers.Public)
                                );
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Corrects the specified violation. 
        /// </summary>
        /// <param name="correctionOptionIndex">The index of auto correction option provided by the rule.</param>
        /// <returns>True if correction is successful otherwise false.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base Correct runs first and its return value is ignored; only the chosen fix
            // decides the result.
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return this.Correct_0(this.Element);
                case 1:
                    return this.Correct_1(this.Element);
                // Any index without a matching option, including negative ones, leaves the type
                // unchanged and reports failure.
                default:
                    return false;
            }
        }

        #endregion
    }
}
