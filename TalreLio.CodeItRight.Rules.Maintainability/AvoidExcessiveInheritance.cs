namespace TalreLio.CodeItRight.Rules.Maintainability
{
    using System;
    using System.ComponentModel;

    using TalreLio.CodeObjectModel.Reflection;

    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Rules;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// Avoid excessive inheritance.
    /// </summary>
    [Serializable]    
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.Maintainability")]
    [ModificationDate("10/14/2009")]
    public class AvoidExcessiveInheritance : TalreLioMaintainabilityRuleBase
    {
        /// <summary>
        /// The title of the rule.
        /// </summary>
        private const string TITLE = "Avoid excessive inheritance";

        /// <summary>
        /// The default severity level of the rule.
        /// </summary>
        private const SeverityLevel SEVERITY = SeverityLevel.CriticalWarning;

        /// <summary>
        /// The scopes in which tags can occur.
        /// </summary>
        private const RuleScopes SCOPES = (
            RuleScopes.FunctionScope | RuleScopes.ClassScope | RuleScopes.MemberScope | 
            RuleScopes.WebFormScope | RuleScopes.XFormsScope | RuleScopes.SilverlightXamlScope | 
            RuleScopes.WpfXamlScope | RuleScopes.WebServiceScope | RuleScopes.WindowsServiceScope | 
            RuleScopes.XmlFileScope);

        /// <summary>
        /// The code elements on which the rule can be applied.
        /// </summary>
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.ClassRuleTarget;

        /// <summary>
        /// The maximum allowed level of inheritance.
        /// </summary>
        private int _maxInheritanceLevel = 5;

        /// <summary>
        /// The actual level of inheritance for the incorrect program element.
        /// </summary>
        private int _actualDepthOfInheritance;

        /// <summary>
        /// Initializes a new instance of the AvoidExcessiveInheritance class.
        /// </summary>
        public AvoidExcessiveInheritance()
        {
            // Targets is set from the virtual AvailableTargets rather than from the constant, so a
            // subclass override takes effect here.
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the maximum allowed level of inheritance.
        /// </summary>
        [Description("Sets the maximum allowed level of inheritance.")]
        [ConfigurableProperty]
        public int MaxInheritanceLevel
        {
            // The comparison in Check is strictly greater than, so a depth equal to this value is
            // allowed. With 5, depth 5 passes and depth 6 is flagged.
            get { return _maxInheritanceLevel; }
            set { _maxInheritanceLevel = value; }
        }
        #endregion // end of Properties region

        #region Rule Members

        /// <summary>
        /// Gets the rule unique identifier.
        /// </summary>
        public override string ID
        {
            get { return ("MA00002"); }
        }

        /// <summary>
        /// Gets the code elements on which the rule can be applied.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return (AVAILABLE_TARGETS); }
        }

        /// <summary>
        /// Gets the description of the actual violation of the rule.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                // _actualDepthOfInheritance is only meaningful after a Check that returned true on
                // this instance, so this text reflects the last flagged class.
                if (Element is ITypeInfo)
                {
                    // The display name and depth fill placeholders {0} and {1} of the violation
                    // resource, in that order.
                    return GetMaintainabilityRulesViolationDescription(((ITypeInfo)Element).DisplayName,
                        _actualDepthOfInheritance.ToString());
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the possible correction options for an incorrect element.
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element is ITypeInfo)
                {
                    return new string[] { "Derive the type from a base type more shallow in the inheritance hierarchy" +
                        " or eliminate some of the intermediate base types" };
                }

                return new string[] { };
            }
        }

        /// <summary>
        /// Gets a value indicating whether the rule will be applied when the user chooses 'Check All' option.
        /// </summary>
        public override bool SkipOnCheckAll
        {
            get { return (true); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the rule can be corrected.
        /// </summary>
        public override bool CanCorrect
        {
            // Always reports that the rule cannot be corrected; the setter stores the value, but
            // the getter ignores it.
            get { return (false); }
            set { _canCorrect = value; }
        }

        /// <summary>
        /// Gets the description of how the rule will fix an incorrect element.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element is ITypeInfo)
                {
                    return GetMaintainabilityRulesFixDescription(((ITypeInfo)Element).DisplayName);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks whether a specified program element breaks the rule.
        /// </summary>
        /// <param name="element">The program element to check.</param>
        /// <returns>True if the element is incorrect, false otherwise.</returns>
        public override bool Check(IElementInfo element)
        {
            if (element is ITypeInfo)
            {
                // The element is flagged only when it resolves to an IClassInterface; other types,
                // or ones the factory cannot resolve, always pass.
                IClassInterface @class = CodeElementFactory.GetType(element as ITypeInfo) as IClassInterface;

                if (@class != null)
                {
                    // The true argument is passed straight to CalculateDepthOfInheritance, and the
                    // depth it returns is compared against the limit as is.
                    int inheritanceLevel = @class.CalculateDepthOfInheritance(true);

                    if (inheritanceLevel > _maxInheritanceLevel)
                    {
                        // The depth is kept in instance state for ViolationDescription, so a
                        // shared rule instance reports whichever class was flagged last.
                        _actualDepthOfInheritance = inheritanceLevel;
                        return (true);
                    }
                }
            }

            return (false);
        }
        #endregion // end of Rule Members region
    }
}
