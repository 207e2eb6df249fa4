namespace TalreLio.CodeItRight.Rules.Maintainability
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    using TalreLio.CodeObjectModel;
    using TalreLio.CodeObjectModel.Reflection;

    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Rules;
    using TalreLio.CodeItRight.Sdk.Core.Rules;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    /// <summary>
    /// Avoid excessive complexity.
    /// </summary>
    [Serializable]
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.Maintainability")]
    [ModificationDate("10/14/2009")]
    public class AvoidExcessiveComplexity : TalreLioMaintainabilityRuleBase
    {
        /// <summary>
        /// The title of the rule.
        /// </summary>
        private const string TITLE = "Avoid excessive complexity";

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
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.MethodRuleTarget;

        /// <summary>
        /// The maximum allowed cyclomatic complexity.
        /// </summary>
        private int _maxCyclomaticComplexity = 25;

        /// <summary>
        /// The actual cyclomatic complexity for the incorrect program element.
        /// </summary>
        private int _actualCyclomaticComplexity;

        /// <summary>
        /// Initializes a new instance of the AvoidExcessiveComplexity class.
        /// </summary>
        public AvoidExcessiveComplexity()
        {
            // Targets is set from the virtual AvailableTargets, so an override in a subclass is
            // honoured.
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        /// <summary>
        /// Gets or sets the maximum allowed cyclomatic complexity.
        /// </summary>
        [Description("Sets the maximum allowed cyclomatic complexity.")]
        [ConfigurableProperty]
        public int MaxCyclomaticComplexity
        {
            // The check is strictly greater than, so a method whose complexity equals the limit
            // passes. With 25, complexity 25 is allowed and 26 is flagged.
            get { return _maxCyclomaticComplexity; }
            set { _maxCyclomaticComplexity = value; }
        }

        #region Rule Members

        /// <summary>
        /// Gets the rule unique identifier.
        /// </summary>
        public override string ID
        {
            get { return ("MA00001"); }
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
                if (Element is IMethodInfo)
                {
                    // The method name and the measured complexity fill placeholders {0} and {1} of
                    // the violation resource. The value is only valid after a Check that returned
                    // true on this instance.
                    return GetMaintainabilityRulesViolationDescription(((IMethodInfo)Element).DisplayName, 
                        _actualCyclomaticComplexity.ToString());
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
                if (Element is IMethodInfo)
                {
                    return new string[] { "Refactor the method to reduce its cyclomatic complexity" };
                }

                return new string[] { };
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the rule can be corrected.
        /// </summary>
        public override bool CanCorrect
        {
            // Always reports false; the setter's value is stored but not read by the getter.
            get { return (false); }
            set { _canCorrect = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the rule will be applied when the user chooses 'Check All' option.
        /// </summary>
        public override bool SkipOnCheckAll
        {
            get { return (true); }
        }

        /// <summary>
        /// Gets the description of how the rule will fix an incorrect element.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element is IMethodInfo)
                {
                    // The fix text receives the configured limit, not the measured value, as its
                    // second argument.
                    return GetMaintainabilityRulesFixDescription(((IMethodInfo)Element).DisplayName,
                        _maxCyclomaticComplexity.ToString());
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Get program element cyclomatic complexity.
        /// </summary>
        /// <param name="methodInfo">The program element to check.</param>
        /// <returns>Cyclomatic complexity value.</returns>
        private int GetMethodCyclomaticComplexity(IMethodInfo methodInfo)
        {
            // The count starts at 1 for the single path through a method with no branches, so a
            // method without a body or a block reports 1.
            int cyclomatic = 1;
            IMethod method = CodeElementFactory.GetMethod(methodInfo);

            if (method != null && method.Block != null)
            {
                // Branches inside anonymous methods are added to the enclosing method's total, so
                // lambdas do not hide complexity.
                cyclomatic += method.Block.CalculateCCInAnonymousMethods();
                cyclomatic += method.Block.CalculateCC();
            }

            return (cyclomatic);
        }

        /// <summary>
        /// Checks whether a specified program element breaks the rule.
        /// </summary>
        /// <param name="element">The program element to check.</param>
        /// <returns>True if the element is incorrect, false otherwise.</returns>
        public override bool Check(IElementInfo element)
        {
            if (element is IMethodInfo)
            {
                // The cast to IMemberInfo assumes that every IMethodInfo is also an IMemberInfo.
                // Without a project file the method is never flagged.
                IProjectFileInfo projectInfo = ((IMemberInfo) element).ProjectFile;

                if (projectInfo == null)
                {
                    return (false);
                }

                // Visual Basic methods named "Select" are skipped, with the name matched
                // case-insensitively. The same name in other languages is still checked.
                if (projectInfo.Project != null &&
                projectInfo.Project.Language == ProjectInfoLanguage.VisualBasic &&
                string.Compare(((ICodeElementInfo)element).Name, "Select", true, CultureInfo.InvariantCulture) == 0)
                {
                    return (false);
                }
                int cyclomatic = GetMethodCyclomaticComplexity((IMethodInfo)element);
                // high cyclomatic complexity
                if (cyclomatic > _maxCyclomaticComplexity)
                {
                    // The measured value is stored on the instance for ViolationDescription, so
                    // concurrent or later checks overwrite it.
                    _actualCyclomaticComplexity = cyclomatic;
                    return (true);
                }
            }

            return (false);
        }
        #endregion // end of Rule Members region
    }
}
