namespace TalreLio.CodeItRight.Rules.Security
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Core;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Core.Utils;
    using TalreLio.CodeItRight.Sdk.Utils;
    using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

    /// <summary>
    /// A visible method or type declares a publicly visible read-only field whose type is mutable (the type does
    /// not provide methods that create new instances of the object without modifying the original).
    /// </summary>
    [CategoryAttribute("TalreLio.Security")]
    [FxCopMapping("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
    [ModificationDate("10/22/2010")]
    [Serializable]
    public class DoNotDeclareReadOnlyMutableReferenceTypes : TalreLioSecurityRuleBase
    {
        #region Const Fields

        private const string ImmutableObjectAttributeTypeFullName = @"System.ComponentModel.ImmutableObjectAttribute";

        #endregion

        #region Fields

        // Rule static info
        private const string TITLE = @"Do not declare read only mutable reference types";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.ObjectModel | RuleScopes.AssemblyVersioning;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Field;

        /// <summary>
        /// A null value means nothing is excluded. The list is parsed again on every Check.
        /// </summary>
        private string _excludeList = null;

        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the exclude types list.
        /// </summary>
        /// <value>The exclude types list.</value>
        [ConfigurableProperty]
        [Description(@"A comma-separated list of the types excluded from analysis")]
        public string ExcludeList
        {
            get { return _excludeList; }
            set { _excludeList = value; }
        }

        /// <summary>
        /// The auto-correction options are retrieved from this property.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (this.Element != null)
                {
                    // The option is offered only for public or protected fields, even though Check
                    // does not test visibility.
                    IFieldInfo fieldInfo = this.Element as IFieldInfo;
                    if (fieldInfo != null)
                    {
                        if (fieldInfo.IsPublic || fieldInfo.IsProtected)
                        {
                            IProjectFileInfo projectFile = fieldInfo.ProjectFile;
                            if (projectFile != null)
                            {
                                return new string[]
                                    {
                                        @"Change field modifier to not " + AmbienceProxy.ConvertModifiers(projectFile, MemberInfoModifiers.ReadonlyKeyword)
                                    };
                            }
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
            IFieldInfo fieldInfo = element as IFieldInfo;
            if (fieldInfo != null && fieldInfo.Parent != null &&
                fieldInfo.IsReadonly && fieldInfo.ReturnType != null)
            {
                // Exclusion and the immutability attribute are checked on the declaring type, not
                // on the field's own type.
                ITypeInfo actualType = fieldInfo.Parent;
                bool caseSensitive = fieldInfo.CaseSensitive;
                if (IsExluded(actualType, caseSensitive))
                {
                    return false;
                }
                // A field is flagged only when its type is mutable and the declaring type lacks
                // ImmutableObjectAttribute, whatever value that attribute holds.
                if (RuleUtilities.IsMutableType(fieldInfo.ReturnType, caseSensitive) &&
                    !RuleUtilities.HasAttribute(actualType, ImmutableObjectAttributeTypeFullName, caseSensitive))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Correction Functions

        // Remove readonly modifier of a field.
        private bool Correct_0(IElementInfo elementInfo)
        {
            IFieldInfo fieldInfo = elementInfo as IFieldInfo;
            if (fieldInfo != null)
            {
                // XOR toggles readonly. Because Check only flags readonly fields, the toggle
                // removes it.
                fieldInfo.SetModifier(fieldInfo.Modifiers ^ MemberInfoModifiers.ReadonlyKeyword);
                return true;
            }

            return false;
        }

        #endregion

        #region .ctor

        /// <summary>
        /// Constructor.
        /// </summary>
        public DoNotDeclareReadOnlyMutableReferenceTypes()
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
            get { return "SE00003"; }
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
                    IFieldInfo fieldInfo = this.Element as IFieldInfo;
                    if (fieldInfo != null && fieldInfo.ReturnType != null)
                    {
                        return string.Format(CultureInfo.InvariantCulture,
                            @"<P>Externally visible read-only field <span class=""code-fragment"">{0}</span> has <span class=""code-fragment"">{1}</span> return type that is mutable. A mutabe type is a type which instance data can be modified.</P>",
                            fieldInfo.DisplayName,
                            fieldInfo.ReturnType.GetDisplayName(fieldInfo));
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
                    IFieldInfo fieldInfo = this.Element as IFieldInfo;
                    if (fieldInfo != null && fieldInfo.ReturnType != null)
                    {
                        return string.Format(CultureInfo.InvariantCulture,
                           @"{0}{1}{2}{3}{4}",
                               @"<P>The rule provides the following auto-correct options:",
                               @"<UL>",
                               string.Format(CultureInfo.InvariantCulture,
                                @"<LI>Change field <span class=""code-fragment"">{0}</span> modifier to not <b>ReadOnly</b>.",
                                fieldInfo.DisplayName),
                               @"</UL>",
                               @"</P>");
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
            base.Correct(correctionOptionIndex);

            switch (correctionOptionIndex)
            {
                case 0:
                    return this.Correct_0(this.Element);
                default:
                    break;
            }

            return false;
        }
        #endregion

        #region Helper Methods

        private bool IsExluded(ITypeInfo actualType, bool caseSensitive)
        {
            string fullyQualifiedName = actualType.FullyQualifiedName;
            if (fullyQualifiedName != null && _excludeList != null && _excludeList.Length > 0)
            {
                // Commas and semicolons both separate entries. For example, "A.B; C.D" yields
                // "A.B" and " C.D", and trimming the second turns it into "C.D".
                String[] excludedTypes = _excludeList.Split(new char[] { ',', ';' });
                if (excludedTypes != null)
                {
                    foreach (String excludedType in excludedTypes)
                    {
                        String trimedType = excludedType.Trim();
                        // Names must match exactly, with the invariant culture, and case is
                        // ignored when the field's language is case-insensitive. Empty entries
                        // cannot match a non-empty name.
                        if (String.Compare(fullyQualifiedName, trimedType.Trim(), !caseSensitive,
                            CultureInfo.InvariantCulture) == 0)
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
