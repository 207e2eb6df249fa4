using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Documents a property with a custom match condition.
    /// </summary>
    /// <code>
    /// /// <summary>
    /// /// Gets or sets a value indicating whether this instance is empty.
    /// /// </summary>
    /// /// <value>
    /// /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
    /// /// </value>
    /// bool IsEmpty { get; set; }
    /// </code>
    [Rule(DisplayText = "Custom match of property")]
    [Description("Matches a property with")]
    [MultipleInstances]
    public class CustomMatchPropertyRule : PropertyRule
    {
        /// <summary>
        /// The name of the default value for the match conditions.
        /// </summary>
        private const string _MatchConditionAny = "<any>";

        /// <summary>
        /// The value for the <see cref="SummaryTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _SummaryTemplate = "";

        /// <summary>
        /// The value for the <see cref="ValueTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _ValueTemplate = "";

        /// <summary>
        /// The value for the <see cref="InheritdocTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _InheritdocTemplate = "";

        /// <summary>
        /// The value for the <see cref="AuthorTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _AuthorTemplate = "";

        /// <summary>
        /// The value for the <see cref="RemarksTemplate"/> property if it was never been changed.
        /// </summary>
        private const string _RemarksTemplate = "";

        /// <summary>
        /// Matches all properties that fulfil the specified criteria.
        /// </summary>
        /// <param name="args">The args to evaluate.</param>
        /// <returns><c>true</c> if the match conditions were fulfilled; otherwise, <c>false</c>.</returns>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            // The value type condition is checked before the name condition.
            if (!TypeName.IsMatch(args.PropertyTypeName, m_objValueTypeCondition))
            {
                // Value type not matched, so the property is rejected.
                return false;
            }
            // The name condition here goes through PropertyName.IsMatch with the whole name
            // object, whereas the parameter rule passes the raw name string to the condition.
            if (!PropertyName.IsMatch(args.PropertyName, m_objPropertyNameCondition))
            {
                // Property name not matched, so the property is rejected.
                return false;
            }

            // Both conditions hold; with both left at "<any>", every property would reach this
            // line.
            return true;
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>summary</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>summary</c> tag.</returns>
        protected override string DoGetSummaryTagText(PropertyRuleArgs args)
        {
            // All templates of this rule default to empty, so each tag has no text until its
            // template is set.
            return Rule.GetText(this, args, SummaryTemplate);
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>value</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>value</c> tag.</returns>
        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            // An empty value template gives no value text by default.
            return Rule.GetText(this, args, ValueTemplate);
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>inheritdoc</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>inheritdoc</c> tag.</returns>
        protected override string DoGetInheritdocTagText(MethodRuleArgs args)
        {
            // This override takes MethodRuleArgs, not PropertyRuleArgs; the settings text says a
            // single space renders the inheritdoc tag.
            return Rule.GetText(this, args, InheritdocTemplate);
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>author</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>author</c> tag.</returns>
        protected override string DoGetAuthorTagText(MemberRuleArgs args)
        {
            // The author text comes from the member args; the default empty template gives no
            // text.
            return Rule.GetText(this, args, AuthorTemplate);
        }

        /// <summary>
        /// When overriden in a derived class returns the text to be used for the
        /// <c>remarks</c> tag of the specified code element.
        /// </summary>
        /// <param name="args">The arguments to use.</param>
        /// <returns>The body of the <c>remarks</c> tag.</returns>
        protected override string DoGetRemarksTagText(MemberRuleArgs args)
        {
            // The remarks text comes from the member args; the default empty template gives no
            // text.
            return Rule.GetText(this, args, RemarksTemplate);
        }

        #region Options

        /// <summary>
        /// The state of the <see cref="ValueTypeCondition"/> property if it was never been set.
        /// </summary>
        private MatchCondition m_objValueTypeCondition = new MatchCondition();

        /// <summary>
        /// The state of the <see cref="PropertyNameCondition"/> property if it was never been set.
        /// </summary>
        private MatchCondition m_objPropertyNameCondition = new MatchCondition();

        /// <summary>
        /// The state of the <see cref="SummaryTemplate"/> property if it was never been set.
        /// </summary>
        private string m_strSummaryTemplate = _SummaryTemplate;

        /// <summary>
        /// The state of the <see cref="ValueTemplate"/> property if it was never been set.
        /// </summary>
        private string m_strValueTemplate = _ValueTemplate;

        /// <summary>
        /// The state of the <see cref="InheritdocTemplate"/> property if it was never been set.
        /// </summary>
        private string m_strInheritdocTemplate = _InheritdocTemplate;

        /// <summary>
        /// The state of the <see cref="AuthorTemplate"/> property if it was never been set.
        /// </summary>
        private string m_strAuthorTemplate = _AuthorTemplate;

        /// <summary>
        /// The state of the <see cref="RemarksTemplate"/> property if it was never been set.
        /// </summary>
        private string m_strRemarksTemplate = _RemarksTemplate;

        /// <summary>
        /// Gets or sets the template for the <c>summary</c> tag.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IPropertyRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: Checks if the current directory is valid.
        /// Language: C#
        /// Property: bool IsValid {get;}
        /// Output: Checks if the current directory is valid.
        /// </example>
        [Setting(DisplayText = "<summary>")]
        [Description("The template for the <summary> tag.")]
        [System.ComponentModel.DefaultValue(_SummaryTemplate)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string SummaryTemplate
        {
            // Returns the stored summary template.
            get { return m_strSummaryTemplate; }
            // The value is stored as it is.
            set { m_strSummaryTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the template for the <c>value</c> tag.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IPropertyRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template: $(True) if the directory is valid; otherwise $(False).
        /// Language: C#
        /// Property: bool IsValid {get;}
        /// Output: <c>true</c> if the directory is valid; otherwise <c>false</c>.
        /// </example>
        [Setting(DisplayText = "<value>")]
        [Description("The template for the <value> tag.")]
        [System.ComponentModel.DefaultValue(_ValueTemplate)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string ValueTemplate
        {
            // Returns the stored value template.
            get { return m_strValueTemplate; }
            // The value is stored as it is.
            set { m_strValueTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the template for the <c>inheritdoc</c> tag.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IPropertyRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// Enter one space to render the tag.
        /// </remarks>
        /// <example>
        /// Template:  
        /// Language: C#
        /// Property: bool IsValid {get;}
        /// Output: <inheritdoc />
        /// </example>
        [Setting(DisplayText = "<inheritdoc />")]
        [Description("The template for the <inheritdoc /> tag. Enter one space to render the tag.")]
        [System.ComponentModel.DefaultValue(_InheritdocTemplate)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string InheritdocTemplate
        {
            // The settings text says a single space, not an empty string, is what renders the
            // inheritdoc tag.
            get { return m_strInheritdocTemplate; }
            // The value is stored as it is, so the space is kept.
            set { m_strInheritdocTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the template for the <c>author</c> tag.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IPropertyRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template:  
        /// Language: C#
        /// Property: bool IsValid {get;}
        /// Output: 
        /// </example>
        [Setting(DisplayText = "<author>")]
        [Description("The template for the <author> tag.")]
        [System.ComponentModel.DefaultValue(_AuthorTemplate)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string AuthorTemplate
        {
            // Returns the stored author template.
            get { return m_strAuthorTemplate; }
            // The value is stored as it is.
            set { m_strAuthorTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the template for the <c>remarks</c> tag.
        /// </summary>
        /// <value>The template to use.</value>
        /// <remarks>
        /// The allowed tokens for this property are all <see cref="IPropertyRuleArgs"/> properties
        /// and all <see cref="ICodeElementKeywordHelper"/> properties.
        /// </remarks>
        /// <example>
        /// Template:  
        /// Language: C#
        /// Property: bool IsValid {get;}
        /// Output: 
        /// </example>
        [Setting(DisplayText = "<remarks>")]
        [Description("The template for the <remarks> tag.")]
        [System.ComponentModel.DefaultValue(_RemarksTemplate)]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(System.Drawing.Design.UITypeEditor))]
        public string RemarksTemplate
        {
            // Returns the stored remarks template.
            get { return m_strRemarksTemplate; }
            // The value is stored as it is.
            set { m_strRemarksTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the type condition.
        /// </summary>
        /// <value>The condition.</value>
        [Setting(DisplayText = "value type {0}.", IsTrigger = true, Index = 0)]
        [Description("The condition for the value type.")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue(_MatchConditionAny)]
        public MatchCondition ValueTypeCondition
        {
            // Returns the live condition; changes to it affect matching right away.
            get { return m_objValueTypeCondition; }
            // The setter stores a new MatchCondition built from the given value, so the caller's
            // object is not the one kept.
            set { m_objValueTypeCondition = new MatchCondition(value); }
        }

        /// <summary>
        /// Gets or sets the property name condition.
        /// </summary>
        /// <value>The condition.</value>
        [Setting(DisplayText = "property name {0}.", IsTrigger = true, Index = 1)]
        [Description("The condition for the property name.")]
        [System.ComponentModel.Editor("TalreLio.GhostDoc.Gui.Editors.NameConditionEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue(_MatchConditionAny)]
        public MatchCondition PropertyNameCondition
        {
            // Returns the live property name condition.
            get { return m_objPropertyNameCondition; }
            // Builds a new MatchCondition from the given value, as the value type setter does.
            set { m_objPropertyNameCondition = new MatchCondition(value); }
        }

        #endregion
    }
}
