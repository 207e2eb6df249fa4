namespace TalreLio.CodeItRight.Rules.Security
{
    using System;
    using System.Globalization;
    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Core;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Utils;

    /// <summary>
    /// A type overrides the GetObjectData method and is not 
    /// protected by a link demand.
    /// </summary>
    [CategoryAttribute("TalreLio.Security")]
    [FxCopMapping("Microsoft.Security", "CA2110:SecureGetObjectDataOverrides")]
    [ModificationDate("03/28/2008")]
    [Serializable]
    public class SecureGetObjectDataOverrides : TalreLioSecurityRuleBase
    {
        #region Fields

        // Rule static info
        private const string TITLE = @"Secure GetObjectData overrides";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        /// <summary>
        /// The scope mask is every scope except Security and Accessibility, built by clearing those
        /// two bits from All.
        /// </summary>
        private const RuleScopes SCOPES = RuleScopes.All & ~(RuleScopes.Security | RuleScopes.Accessibility);
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class | RuleTargets.Structure;

        // Method info
        private IMethodInfo _methodInfo;
        #endregion

        #region Properties

        /// <summary>
        /// The auto-correction options are retrieved from this property.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            // Options are offered only after a successful Check has stored _methodInfo; before
            // that, or for a non-type element, the list is empty.
            get
            {
                if (this.Element != null)
                {
                    ITypeInfo typeInfo = this.Element as ITypeInfo;
                    if (typeInfo != null && _methodInfo != null)
                    {
                        return new string[]
                            {
                                @"Add attribute SecurityPermissionAttribute() to GetObjectData method"
                            };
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
            // Static types are skipped, and so are types that cannot be assigned to ISerializable,
            // since only an instance GetObjectData serves serialization.
            ITypeMembersInfo typeInfo = element as ITypeMembersInfo;
            if (typeInfo != null && !typeInfo.IsStatic && typeInfo.IsAssignableFrom("System.Runtime.Serialization.ISerializable"))
            {
                IMethodInfo methodInfo = UsageRuleUtilities.FindGetObjectDataMethod(typeInfo);
                // Explicit interface implementations are not flagged; only an implicit
                // GetObjectData can carry the attribute that this rule inserts.
                if (methodInfo != null && methodInfo.ExplicitInterfaceImplementationType == null)
                {
                    // Any SecurityPermissionAttribute counts as protection, whatever its action or
                    // flags, so a method with an unrelated permission still passes.
                    IAttributeInfo attribute = RuleUtilities.GetAttribute(methodInfo,
                        "System.Security.Permissions.SecurityPermissionAttribute",
                        methodInfo.CaseSensitive);
                    if (attribute == null)
                    {
                        // The method found here is what Correct_0 and the description properties
                        // later use, so Check must run before either of them.
                        _methodInfo = methodInfo;
                        SetDisplayedElement(_methodInfo);
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Correction Functions

        // Add a SecurityPermission demand with SerializationFormatter to the GetObjectData method.
        private bool Correct_0(IElementInfo elementInfo)
        {
            if (_methodInfo != null)
            {
                // The code defaults to C# when the file has no project, so the named argument is
                // written with C# syntax.
                ProjectInfoLanguage projectLanguage = ProjectInfoLanguage.CSharp;
                if (_methodInfo.ProjectFile != null && _methodInfo.ProjectFile.Project != null)
                {
                    projectLanguage = _methodInfo.ProjectFile.Project.Language;
                }
                string serializationFormatter = @"SerializationFormatter = true";
                // Visual Basic sets a named attribute argument with ":=" and writes the literal as
                // "True", so the text must follow the project language.
                if (projectLanguage == ProjectInfoLanguage.VisualBasic)
                {
                    serializationFormatter = @"SerializationFormatter := True";
                }
                _methodInfo.AddAttribute(@"System.Security.Permissions.SecurityPermissionAttribute",
                    new string[] { @"SecurityAction.Demand", serializationFormatter });
                return true;
            }

            return false;
        }

        #endregion

        #region .ctor

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecureGetObjectDataOverrides()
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
            get { return "SE00005"; }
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
                        return string.Format(CultureInfo.InvariantCulture,
                            @"<P>Method <span class=""code-fragment"">GetObjectData</span> declared in type <span class=""code-fragment"">{0}</span> that implements the <b>System.Runtime.Serialization.ISerializable</b> interface is not protected by security permission <b>System.Security.Permissions.SecurityPermissionAttribute.SerializationFormatter</b>.</P>",
                            typeInfo.DisplayName);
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
                // The condition tests the same value twice and acts as a single null check.
                if (this.Element != null && this.Element != null)
                {
                    ITypeInfo typeInfo = this.Element as ITypeInfo;
                    if (typeInfo != null && _methodInfo != null)
                    {
                        return string.Format(CultureInfo.InvariantCulture,
                            @"{0}{1}{2}{3}{4}",
                                @"<P>The rule provides the following auto-correct options:",
                                @"<UL>",
                                @"<LI>Add attribute <b>SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)</b> to <span class=""code-fragment"">GetObjectData</span> method. ",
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
            // The base implementation runs first for every index, including indexes with no
            // matching option.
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
    }
}
