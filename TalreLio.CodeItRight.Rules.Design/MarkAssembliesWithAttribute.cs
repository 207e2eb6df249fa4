/*
 * Implements a configurable project-level design rule that reports when the project's assembly
 * lacks the attribute named by AttributeToCheck, and can add that attribute. Check resolves the
 * element to a project and its assembly, applies the optional ASP.NET, single-type and public-type
 * exclusions, then looks the attribute up by name using the project's case sensitivity.
 * AutoCorrectionOptions and GetParameterValue both split ParameterValuesToSet on ';', so option
 * index N in the list always maps to parameter N when Correct adds the attribute. After adding it,
 * Correct looks the attribute up again to select its attribute section for display.
 */
using System;
using System.ComponentModel;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using System.Globalization;

namespace TalreLio.CodeItRight.Rules.Design
{
    [Serializable]
    [ModificationDate("10/30/2007")]
    [FxCopMappingAttribute("Microsoft.Design", new string[] 
    {"CA1016:MarkAssembliesWithAssemblyVersion", "CA1014:MarkAssembliesWithClsCompliant",        
     "CA1017:MarkAssembliesWithComVisible"})]
    [TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.Design")]
    public class MarkAssembliesWithAttribute : TalreLioDesignRuleBase
    {
        #region Constants
        // Format arguments are the attribute name and an optional parenthesized parameter list,
        // which is empty when no parameter values are configured.
        private const string MarkAssemblyOptionPattern = "Mark assembly with \"{0}{1}\" attribute";
        private const string TITLE = "Mark assembly with a specified attribute";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.SourceCode;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;
        #endregion

        #region Private Variables
        // Full attribute type name looked up by Check and added by Correct, for example
        // "System.CLSCompliantAttribute".
        private string _attributeToCheck;
        // Semicolon-separated list of constructor arguments, one per correction option; null or
        // empty yields a single option that passes no value.
        private string _parameterValuesToSet;
        private bool _ignoreAspProject;
        private bool _ignoreSingleTypeAssembly;
        private bool _ignoreAssemblyWithoutPublicTypes;
        #endregion

        #region Properties
        [ConfigurableProperty]
        [Description("Certain Attribute to be checked")]
        public string AttributeToCheck
        {
            get { return _attributeToCheck; }
            set { _attributeToCheck = value; }
        }

        [Description("Parameter values to set when correcting")]
        [ConfigurableProperty]
        public string ParameterValuesToSet
        {
            get { return _parameterValuesToSet; }
            set { _parameterValuesToSet = value; }
        }

        [ConfigurableProperty]
        [Description("Ignore ASP.NET projects")]
        public bool IgnoreAspProject
        {
            get { return _ignoreAspProject; }
            set { _ignoreAspProject = value; }
        }

        [ConfigurableProperty]
        [Description("Apply only on non-single type assembly")]
        public bool IgnoreSingleTypeAssembly
        {
            get { return _ignoreSingleTypeAssembly; }
            set { _ignoreSingleTypeAssembly = value; }
        }

        [ConfigurableProperty]
        [Description("Ignore assembly without any public type")]
        public bool IgnoreAssemblyWithoutPublicTypes
        {
            get { return _ignoreAssemblyWithoutPublicTypes; }
            set { _ignoreAssemblyWithoutPublicTypes = value; }
        }

        // Returns no options when no element is set. Otherwise it returns one option per
        // ';'-separated parameter value, in the same order GetParameterValue reads them. For
        // example, "true;false" with System.CLSCompliantAttribute gives "Mark assembly with
        // \"System.CLSCompliantAttribute(true)\" attribute" and the same text with (false).
        public override string[] AutoCorrectionOptions
        {
            get
            {
                if (Element != null)
                {
                    if (_parameterValuesToSet != null && _parameterValuesToSet.Length > 0)
                    {
                        string[] parameterValues = _parameterValuesToSet.Split(';');
                        if (parameterValues != null)
                        {
                            // Each entry is overwritten in place with its display text, so the
                            // split array itself becomes the returned option list.
                            for (int nIndex = 0, nCount = parameterValues.Length; nIndex < nCount; nIndex++)
                            {

                                parameterValues[nIndex] = String.Format(CultureInfo.InvariantCulture,
                                    MarkAssemblyOptionPattern, _attributeToCheck,
                                    "(" + parameterValues[nIndex] + ")");
                            }

                            return parameterValues;
                        }
                    }
                    else
                    {
                        return new string[] { String.Format(CultureInfo.InvariantCulture,
                            MarkAssemblyOptionPattern, _attributeToCheck, string.Empty) };
                    }
                }

                return new string[0];
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Check the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>Returns <value>true</value> if the assembly lacks the attribute, otherwise <value>false</value>.</returns>
        public override bool Check(IElementInfo element)
        {
            IProjectInfo projectInfo = element as IProjectInfo;

            if (projectInfo != null)
            {
                // ASP.NET projects are excluded only when the IgnoreAspProject option is on.
                if (_ignoreAspProject && RuleUtilities.IsAspProject(projectInfo))
                {
                    return false;
                }

                IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
                if (assemblyInfo != null)
                {
                    ITypeInfo[] types = assemblyInfo.GetTypes(); ;

                    // The project is not reported when there are no type infos, when a single-type
                    // assembly is ignored, or when the public-type option is on and no public type
                    // is found.
                    if (types == null || (_ignoreSingleTypeAssembly && types != null && types.Length == 1) ||
                        (_ignoreAssemblyWithoutPublicTypes && !AssemblyHasMultiplePublicTypes(types)))
                    {
                        return false;
                    }

                    // The lookup uses the project's case sensitivity, so attribute names are
                    // matched by that project's language rules.
                    IAttributeInfo attributeInfo = RuleUtilities.GetAttribute(assemblyInfo, _attributeToCheck, projectInfo.CaseSensitive);
                    if (attributeInfo == null)
                    {
                        // Only for System.CLSCompliantAttribute, the inherited _canCorrect flag is
                        // cleared before the violation is reported.
                        if (_attributeToCheck == "System.CLSCompliantAttribute")
                        {
                            _canCorrect = false;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        // Adds the attribute with the parameter value chosen by the option index, then selects the
        // new attribute's section as the displayed element if the lookup finds it.
        private bool Correct(IElementInfo elementInfo, int correctionOptionIndex)
        {
            IProjectInfo projectInfo = elementInfo as IProjectInfo;

            if (projectInfo != null)
            {
                IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
                if (assemblyInfo != null)
                {
                    // When no parameter value matches the index, GetParameterValue returns null
                    // and a one-element array holding null is passed.
                    assemblyInfo.AddAttribute(_attributeToCheck, new string[] { GetParameterValue(correctionOptionIndex) });

                    // The attribute is looked up again after adding it so the display can point at
                    // its enclosing attribute section.
                    IAttributeInfo attributeInfo = RuleUtilities.GetAttribute(assemblyInfo, _attributeToCheck, projectInfo.CaseSensitive);
                    if (attributeInfo != null)
                    {
                        SetDisplayedElement(attributeInfo.ParentAttributeSectionInfo);
                    }

                    return true;
                }
            }

            return true;
        }

        #endregion

        #region Constructors
        public MarkAssembliesWithAttribute()
        {
            // Fill data for description of the rule
            Title = TITLE;
            Severity = SEVERITY;
            // Goes through the virtual AvailableTargets property, which returns the Project target
            // here.
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }
        #endregion

        #region IRule Members

        public override string ID
        {
            get { return "DE00007"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// The violation description of the rule.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                {
                    IProjectInfo projectInfo = Element as IProjectInfo;
                    if (projectInfo != null)
                    {
                        IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
                        if (assemblyInfo != null)
                        {
                            // Format arguments are the assembly name followed by the attribute
                            // name.
                            return GetDesignRulesViolationDescription(new object[]{assemblyInfo.Name,
                                _attributeToCheck});
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The succeeded correct variant description of the rule.
        /// </summary>
        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                {
                    IProjectInfo projectInfo = Element as IProjectInfo;
                    if (projectInfo != null)
                    {
                        IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
                        if (assemblyInfo != null)
                        {
                            // The argument order is reversed from ViolationDescription: the
                            // attribute name comes first, then the assembly name.
                            return GetDesignRulesFixDescription(new object[]{_attributeToCheck,
                                assemblyInfo.Name});
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Corrects the specified correction option index.
        /// </summary>
        /// <param name="correctionOptionIndex">Index of the correction option.</param>
        /// <returns>Returns <value>true</value> if correct successfully, otherwise returns <value>false</value>.</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base class handles its part of the correction before the attribute is added to
            // the current Element.
            base.Correct(correctionOptionIndex);

            return Correct(Element, correctionOptionIndex);
        }
        #endregion

        #region Helpers
        // Repeats the ';' split used by AutoCorrectionOptions, so an index taken from that list
        // selects the matching value. For "true;false", index 1 gives "false", and index 2 or any
        // unconfigured list gives null.
        private string GetParameterValue(int correctionOptionIndex)
        {
            if (_parameterValuesToSet != null && _parameterValuesToSet.Length > 0)
            {
                string[] parameterValues = _parameterValuesToSet.Split(';');
                if (parameterValues != null)
                {
                    if (correctionOptionIndex < parameterValues.Length)
                    {
                        return parameterValues[correctionOptionIndex];
                    }
                }
            }

            return null;
        }

        // Stops at the first public type it finds, so one public type is enough to return true;
        // null or all-non-public input returns false.
        private bool AssemblyHasMultiplePublicTypes(ITypeInfo[] types)
        {
            if (types != null)
            {
                for (int nIndex = 0, nCount = types.Length; nIndex < nCount; nIndex++)
                {
                    if (types[nIndex].IsPublic)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
