using System;
using System.ComponentModel;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using System.Globalization;
using TalreLio.CodeItRight.Sdk.Utils;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// Base class of directive related rules.
    /// </summary>
    [Serializable]
    public abstract class DirectiveIsSetOnCertainPage : TalreLioAspNetRuleBase
    {
        #region Private Fields

        /// <summary>
        /// Formatted with the directive name first and the expected value second, e.g.
        /// DirectiveToCheck "EnableViewState" and expected "true" give: Set "EnableViewState"
        /// directive value to "true".
        /// </summary>
        private const string CorrectOptionPattern = "Set \"{0}\" directive value to \"{1}\"";
        private const string TITLE	= "Directive is set on certain page";
        private const SeverityLevel SEVERITY	= SeverityLevel.Warning;
        private const RuleScopes  SCOPES		= RuleScopes.File;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.ProjectFiles;

        /// <summary>
        /// Both fields stay null until configured; a derived rule that never sets them compares
        /// every directive name against null and so never reports anything.
        /// </summary>
        private string _directiveToCheck;
        private string _directiveExpectedValue;

        #endregion

        #region CodeItRight Rule Implementation

        /// <summary>
        /// Gets/sets the directive to be checked.
        /// </summary>
        [ConfigurableProperty]
        [Description("Certain Directive to be checked")]
        public string DirectiveToCheck
        {
            get	{return _directiveToCheck;}
            set	{_directiveToCheck = value;}
        }

        /// <summary>
        /// Gets/sets the expected value of the directive.
        /// </summary>
        [ConfigurableProperty]
        [Description("Directive expected value")]
        public string DirectiveExpectedValue
        {
            get	{return _directiveExpectedValue;}
            set	{_directiveExpectedValue = value;}
        }

        /// <summary>
        /// Gets the auto correction options that can be applied
        /// to fix the rule violation.
        /// </summary>
        /// <value></value>
        /// <returns>String array containing auto correction options.</returns>
        public override string[] AutoCorrectionOptions 
        { 
            get
            {
                if (this.Element != null)
                {
                    // A null expected value is shown as an empty string in the option text, but
                    // the check and the correction still compare against the raw null.
                    string expectedValue = _directiveExpectedValue != null ? _directiveExpectedValue : string.Empty;
                    return new string [] {String.Format(CultureInfo.InvariantCulture, CorrectOptionPattern, new object[] { _directiveToCheck, expectedValue })};
                }
                // Without a current element there is nothing to fix, so no options are offered.
                return new string[]{};
            }
        }

        /// <summary>
        /// Analyzes the given element to determine whether the current rule is violated.
        /// </summary>
        /// <param name="element">The element.</param>
        public override bool Check(IElementInfo element)
        {
            // Only ASP.NET project files are examined; any other element, or a null one, is never
            // a violation.
            IProjectFileInfo projectFileInfo = element as IProjectFileInfo;
            if (projectFileInfo != null && RuleUtilities.IsAspProjectFile(projectFileInfo))
            {
                ITagAttribute tagAttribute = GetTagAttribute(projectFileInfo);
                if (tagAttribute != null)
                {
                    string directiveValue = tagAttribute.Value;
                    // The comparison ignores case, so "True" and "true" both satisfy an expected
                    // value of "true". GetTagAttribute already returns only mismatching
                    // attributes, so this repeats that test.
                    if (String.Compare(directiveValue, _directiveExpectedValue, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Changes codes in the current document to fix the rule violation.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            if (elementInfo != null)
            {
                IProjectFileInfo projectFileInfo = this.Element as IProjectFileInfo;
                if (projectFileInfo != null)
                {
                    ITagAttribute tagAttribute = GetTagAttribute(projectFileInfo);
                    // A value region is required because the fix replaces exactly the text of the
                    // attribute value, leaving the directive name and quotes untouched.
                    if (tagAttribute != null && tagAttribute.ValueRegion != null)
                    {
                        string directiveValue = tagAttribute.Value;
                        if (String.Compare(directiveValue, _directiveExpectedValue, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            IRegionInfo regionInfo = CodeElementInfoFactory.GetRegionInfo(tagAttribute.ValueRegion);
                            if (regionInfo != null)
                            {
                                // Writes the configured expected value verbatim, so its casing
                                // becomes the casing in the page.
                                projectFileInfo.ReplaceCodeBlock(regionInfo, _directiveExpectedValue);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the file and region of the directive value that violates the rule.
        /// </summary>
        public override void ResolveElementLocation(out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo)
        {
            regionInfo = null;
            // When the element is not a project file, or no mismatching attribute exists, the
            // region stays null and only the file (or nothing) is reported.
            projectFileInfo = this.Element as IProjectFileInfo;
            if (projectFileInfo != null)
            {
                ITagAttribute tagAttribute = GetTagAttribute(projectFileInfo);
                if (tagAttribute != null && tagAttribute.ValueRegion != null)
                {
                    regionInfo = CodeElementInfoFactory.GetRegionInfo(tagAttribute.ValueRegion);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectiveIsSetOnCertainPage"/> class.
        /// </summary>
        public DirectiveIsSetOnCertainPage()
        {
            // Derived rules overwrite the title in their own constructors, which run after this
            // one.
            this.Title	= TITLE;
            this.Severity	= SEVERITY;
            // Targets must be taken from AvailableTargets so that the rule only ever receives
            // project files, which is what Check casts to.
            this.Targets = this.AvailableTargets;
            this.Scopes	= SCOPES;
        }

        /// <summary>
        /// Gets the rule id, e.g. "MN0080".
        /// </summary>
        /// <value></value>
        /// <returns>String value representing the rule id.</returns>
        /// <remarks>
        /// Auto generated rule ids should be used. This ensures that
        /// no two rules ids are the same. Keep in mind that a rule needs 
        /// to have an id of 3 or more characters and the last 4 
        /// characters must be an integer. The 4 numeric characters are padded with
        /// zeroes, e.g. CR0018.
        /// </remarks>
        public override string ID 
        {
            get {return "AN00008";}
        }

        /// <summary>
        /// Gets the available targets for a specific rule. This value is for available targets
        /// filter purpose and the rule target dependence should be reflected in the Check, Correct
        /// and VerifySource methods. Default implementation returns Rule.Targets.
        /// </summary>
        /// <value></value>
        /// <returns>RuleTargets value representing the available targets.</returns>
        public override RuleTargets AvailableTargets 
        {
            get {return AVAILABLE_TARGETS;}
        }

        /// <summary>
        /// Gets the description about the current rule violation.
        /// </summary>
        /// <value></value>
        /// <returns>String value representing the rule violation description.</returns>
        public override string ViolationDescription 
        { 
            get
            {
                if (this.Element != null)
                {
                    return base.GetAspNetRulesViolationDescription();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the auto-correction performed when this rule has been violated.
        /// </summary>
        /// <value></value>
        /// <returns>String value representing auto-correction description.</returns>
        public override string CorrectDescription 
        { 
            get
            {
                if (this.Element != null)
                {
                    return base.GetAspNetRulesFixDescription();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Changes codes in the current document to fix the rule violation.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base call runs before the fix is chosen; only option 0 exists, and any other
            // index returns false without changing anything.
            base.Correct(correctionOptionIndex);

            switch(correctionOptionIndex)
            {
                case 0:
                    return this.Correct_0(this.Element);
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Returns the first page-level attribute whose name matches DirectiveToCheck and whose
        /// value differs from the expected value, or null when there is none.
        /// </summary>
        private ITagAttribute GetTagAttribute(IProjectFileInfo projectFileInfo)
        {
            ITypeInfo[] types = projectFileInfo.GetTypes();
            // A file that yields no type or more than one type is skipped entirely, so such files
            // are never reported.
            if (types != null && types.Length == 1)
            {
                IClassInterface classInterface = CodeElementFactory.GetType(types[0]) as IClassInterface;
                if (classInterface != null)
                {
                    // The declaration is looked up by the file's full name because a class can be
                    // declared across several files and only the part in this page carries its
                    // directives.
                    ITypeDeclaration typeDeclaration = classInterface.TypeDeclarations[projectFileInfo.FullName];
                    if (typeDeclaration != null)
                    {
                        ICompilationUnit compilationUnit = typeDeclaration.Unit;
                        if (compilationUnit != null)
                        {
                            TagAttributeCollection tagAttributes = compilationUnit.AspNetPageSpecificAttributes;
                            if (tagAttributes != null)
                            {
                                int count = tagAttributes.Count;
                                for (int index = 0; index < count; index++)
                                {
                                    ITagAttribute tagAttribute = tagAttributes[index];
                                    // Names match ignoring case, and later attributes with the
                                    // same name are not examined once a mismatching one is found.
                                    if (String.Compare(tagAttribute.Name, _directiveToCheck, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        string directiveValue = tagAttribute.Value;
                                        if (String.Compare(directiveValue, _directiveExpectedValue, StringComparison.OrdinalIgnoreCase) != 0)
                                        {
                                            return tagAttribute;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
