/*
 * Defines the property documentation rules. Each class decides through DoMatch whether it applies
 * to a property described by PropertyRuleArgs. It then produces summary and value tag text, mostly
 * by expanding a template string with Rule.GetText. Templates live in private fields initialised
 * from constants, and the same constants feed the DefaultValue attributes, so a new rule and a
 * reset setting hold the same text. The matches overlap: the default rule accepts every property,
 * and a boolean property whose name splits into the single word has passes the boolean,
 * single-word boolean and state-check tests alike.
 */
using TalreLio.LorvoLor;
#region Using Directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

#endregion

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// Documents any property whose type name equals one of three boolean spellings, building both
    /// its summary and value text from the whole property name through two editable templates.
    /// </summary>
    [Rule(DisplayText = "Boolean properties")]
    [SingleInstance("{3B6BF412-BA09-440D-A768-98E36976A6E4}")]
    [Description("Matches a boolean property.")]
    public class BooleanTypeScriptPropertyRule : TypeScriptPropertyRule
    {
        #region Fields

        /// <summary>
        /// Current summary template; it starts as the constant below and is replaced when the
        /// setting is edited, and DoGetSummaryTagText reads it through SummaryTemplate on every
        /// call.
        /// </summary>
        private string m_strSummaryTemplate =
            _SummaryTemplate;
        private string m_strValueTemplate =
            _ValueTemplate;
        /// <summary>
        /// Default summary text; it is also the DefaultValue of SummaryTemplate, so editing it
        /// moves both the initial and the reset value together.
        /// </summary>
        private const string _SummaryTemplate =
            "$(PropertyAccessText) a value indicating whether " +
            "$(End)[$(PropertyName.Words.All)].";
        /// <summary>
        /// Default value tag text, shared with the DefaultValue of ValueTemplate in the same way as
        /// the summary constant.
        /// </summary>
        private const string _ValueTemplate =
            "$(True) if [$(PropertyName.Words.All)]; " +
            "otherwise, $(False).";

        #endregion

        #region Protected Methods

        /// <summary>
        /// Accepts the property when TypeName.IsEqual finds its type name equal to System.Boolean,
        /// Boolean or bool; the checks short-circuit at the first equal spelling, and any other
        /// type name, such as String, returns false.
        /// </summary>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            return TypeName.IsEqual(args.PropertyTypeName, "System.Boolean")
                   || TypeName.IsEqual(args.PropertyTypeName, "Boolean")
                   || TypeName.IsEqual(args.PropertyTypeName, "bool");
        }

        /// <summary>
        /// Expands the current summary template against this rule and the property arguments; an
        /// edited template takes effect on the next call because it is read through the property
        /// each time.
        /// </summary>
        protected override string DoGetSummaryTagText(
            PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, SummaryTemplate);
        }

        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, ValueTemplate);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The attributes supply the display text, default, editor and validator for this setting,
        /// while the accessors only store and return the string without checking it.
        /// </summary>
        [Setting(DisplayText = "<summary>")]
        [Description("The template to be used for the summary.")]
        [DefaultValue(_SummaryTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string SummaryTemplate
        {
            get { return m_strSummaryTemplate; }
            set { m_strSummaryTemplate = value; }
        }

        [Setting(DisplayText = "<value>")]
        [Description("The template to be used for the value tag.")]
        [DefaultValue(_ValueTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string ValueTemplate
        {
            get { return m_strValueTemplate; }
            set { m_strValueTemplate = value; }
        }

        #endregion
    }

    /// <summary>
    /// Configurable rule that applies when a property's type name and name both satisfy user-set
    /// conditions, rendering summary, value, inheritdoc, author and remarks text from templates. It
    /// derives from PropertyRule and may be added several times, each copy with its own conditions.
    /// </summary>
    [Rule(DisplayText = "Custom match of property")]
    [Description("Matches a property with")]
    [MultipleInstances()]
    public class CustomMatchTypeScriptPropertyRule : PropertyRule
    {
        #region Constants

        /// <summary>
        /// Display form of an unrestricted condition, used as the DefaultValue of both trigger
        /// settings.
        /// </summary>
        private const string _MatchConditionAny = "<any>";
        private const string _SummaryTemplate = "";
        private const string _ValueTemplate = "";
        private const string _InheritdocTemplate = "";
        private const string _AuthorTemplate = "";
        private const string _RemarksTemplate ="";

        #endregion

        #region Fields

        /// <summary>
        /// Condition tested against the property's type name in DoMatch; it is replaced only
        /// through the ValueTypeCondition setter.
        /// </summary>
        private MatchCondition m_objValueTypeCondition =
            new MatchCondition();
        private MatchCondition m_objPropertyNameCondition =
            new MatchCondition();
        /// <summary>
        /// All five templates start as empty strings, matching the DefaultValue constants above.
        /// </summary>
        private string m_strSummaryTemplate = "";
        private string m_strValueTemplate = "";
        private string m_strInheritdocTemplate = "";
        private string m_strAuthorTemplate = "";
        private string m_strRemarksTemplate = "";

        #endregion

        #region Protected Methods

        /// <summary>
        /// The type test runs first, and the name test only if it passes; either failure returns
        /// false. A property of the wanted type but with a non-matching name is therefore rejected
        /// at the second test.
        /// </summary>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            if (!TypeName.IsMatch(args.PropertyTypeName, m_objValueTypeCondition))
            {
                return false;
            }
            if (!PropertyName.IsMatch(args.PropertyName,
                m_objPropertyNameCondition))
            {
                return false;
            }
            return true;
        }

        protected override string DoGetSummaryTagText(
            PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, SummaryTemplate);
        }

        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, ValueTemplate);
        }

        /// <summary>
        /// Inheritdoc text is expanded from its own template with the method arguments passed in;
        /// author and remarks below follow the same pattern with member arguments.
        /// </summary>
        protected override string DoGetInheritdocTagText(MethodRuleArgs args)
        {
            return Rule.GetText(this, args, InheritdocTemplate);
        }

        protected override string DoGetAuthorTagText(MemberRuleArgs args)
        {
            return Rule.GetText(this, args, AuthorTemplate);
        }

        protected override string DoGetRemarksTagText(MemberRuleArgs args)
        {
            return Rule.GetText(this, args, RemarksTemplate);
        }

        #endregion

        #region Properties

        [Setting(DisplayText = "<summary>")]
        [Description("The template for the <summary> tag.")]
        [DefaultValue(_SummaryTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string SummaryTemplate
        {
            get { return m_strSummaryTemplate; }
            set { m_strSummaryTemplate = value; }
        }

        [Setting(DisplayText = "<value>")]
        [Description("The template for the <value> tag.")]
        [DefaultValue(_ValueTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string ValueTemplate
        {
            get { return m_strValueTemplate; }
            set { m_strValueTemplate = value; }
        }

        [Setting(DisplayText = "<inheritdoc />")]
        [Description("The template for the <inheritdoc " +
                     "/> tag. Enter one space to render the tag.")]
        [DefaultValue(_InheritdocTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string InheritdocTemplate
        {
            get { return m_strInheritdocTemplate; }
            set { m_strInheritdocTemplate = value; }
        }

        [Setting(DisplayText = "<author>")]
        [Description("The template for the <author> tag.")]
        [DefaultValue(_AuthorTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string AuthorTemplate
        {
            get { return m_strAuthorTemplate; }
            set { m_strAuthorTemplate = value; }
        }

        [Setting(DisplayText = "<remarks>")]
        [Description("The template for the <remarks> tag.")]
        [DefaultValue(_RemarksTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string RemarksTemplate
        {
            get { return m_strRemarksTemplate; }
            set { m_strRemarksTemplate = value; }
        }

        // Trigger settings.

        [Setting(DisplayText = "value type {0}.", IsTrigger = true,
            Index = 0)]
        [Description("The condition for the value type.")]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor",
            typeof(UITypeEditor))]
        [DefaultValue(_MatchConditionAny)]
        public MatchCondition ValueTypeCondition
        {
            get { return m_objValueTypeCondition; }
            // Stores a new MatchCondition built from the assigned value, so the field never holds
            // the caller's instance itself; PropertyNameCondition below does the same.
            set { m_objValueTypeCondition = new
                MatchCondition(value); }
        }

        [Setting(DisplayText = "property name {0}.", IsTrigger = true,
            Index = 1)]
        [Description("The condition for the property name.")]
        [Editor("TalreLio.GhostDoc.Gui.Editors.NameConditionEditor",
            typeof(UITypeEditor))]
        [DefaultValue(_MatchConditionAny)]
        public MatchCondition PropertyNameCondition
        {
            get { return m_objPropertyNameCondition; }
            set { m_objPropertyNameCondition = new
               MatchCondition(value); }
        }

        #endregion
    }

    /// <summary>
    /// Documents properties whose name words allow an "of the" reordering. The summary is built by
    /// OfTheReordering, not by a template. The value text comes from that reordering or, when the
    /// flag is set, from the value template.
    /// </summary>
    [Rule(DisplayText = "Last word triggers an \"of the\" reordering")]
    [SingleInstance("{28F367D5-53AC-42C1-9884-7FE1E1830CA1}")]
    [Description("Matches a property with the name ending on a word " +
        "triggering an \"of the\" reordering.")]
    public class OfTheSuffixTypeScriptPropertyRule : TypeScriptPropertyRule
    {
        #region Fields

        /// <summary>
        /// Value template read only when UseValueTemplate is true; otherwise DoGetValueTagText
        /// ignores it.
        /// </summary>
        private string m_strValueTemplate =
            _ValueTemplate;
        /// <summary>
        /// False by default, so the value text is built by the reordering until the setting is
        /// switched on.
        /// </summary>
        private bool m_bUseValueTemplate;
        

        #endregion

        #region Constants

        /// <summary>
        /// Default value template, also the DefaultValue of ValueTemplate.
        /// </summary>
        private const string _ValueTemplate =
            "$(PropertyName.Words.TheAndAllAsSentence).";

        #endregion

        #region Protected Methods

        /// <summary>
        /// Leaves the whole decision to OfTheReordering.IsPossible with the configuration and the
        /// name's words; the literal 0 is passed through unchanged.
        /// </summary>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            return OfTheReordering.IsPossible(
                args.Configuration, args.PropertyName.Words, 0);
        }

        /// <summary>
        /// Builds the sentence with the property access text in front; because no template is
        /// involved, the summary cannot be changed through settings.
        /// </summary>
        protected override string DoGetSummaryTagText(
            PropertyRuleArgs args)
        {
            return OfTheReordering.GetSentence(args.Configuration,
                args.PropertyName.Words, args.PropertyAccessText);
        }

        /// <summary>
        /// Both branches trim leading white space before sentence casing (TrimStart with null trims
        /// white space), so the casing is applied to text that starts with its first visible
        /// character.
        /// </summary>
        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            if (UseValueTemplate)
            {
                return Words.ToSentenceCase(Rule.GetText(this, args,
                                                    m_strValueTemplate).
                                                TrimStart(null));
            }
         
            // Default path: the same reordering as the summary, but with an empty string in place
            // of the access text.
            return Words.ToSentenceCase(OfTheReordering.GetSentence(
                        args.Configuration, args.PropertyName.Words, "").
                     TrimStart(null));
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Switch read by DoGetValueTagText on every call; the summary ignores it.
        /// </summary>
        [Setting(
            DisplayText = "Flag: Use value tag template?")]
        [Description("Set to true if you don't want to use the " +
            "built-in default of the rule and want to use a different " +
            "text for the value tag.")]
        [DefaultValue(false)]
        public bool UseValueTemplate
        {
            get { return m_bUseValueTemplate; }
            set { m_bUseValueTemplate = value; }
        }

        /// <summary>
        /// Stored whatever the flag says, but it affects output only while UseValueTemplate is
        /// true.
        /// </summary>
        [Setting(DisplayText = "<value>")]
        [Description("The template to be used for the value tag (only " +
            "active if the \"use value tag template\" flag is set to " +
            "\"true\").")]
        [DefaultValue(_ValueTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string ValueTemplate
        {
            get { return m_strValueTemplate; }
            set { m_strValueTemplate = value; }
        }

        #endregion
    }

    /// <summary>
    /// Documents properties whose accessors are exactly a getter, with editable summary and value
    /// templates.
    /// </summary>
    [Rule(DisplayText = "Read-only properties")]
    [SingleInstance("{1F8180B0-28B2-4E4D-BFCF-741BDEE7B810}")]
    [Description("Matches a read-only property.")]
    public class ReadOnlyTypeScriptPropertyRule : TypeScriptPropertyRule
    {
        #region Fields

        private string m_strSummaryTemplate =
            _SummaryTemplate;
        private string m_strValueTemplate =
            _ValueTemplate;
        private const string _SummaryTemplate =
            "$(PropertyAccessText) $(PropertyName.Words.TheAndAll).";
        private const string _ValueTemplate =
            "$(PropertyName.Words.TheAndAllAsSentence).";

        #endregion

        #region Protected Methods

        /// <summary>
        /// This is plain equality with Accessors.Get, not a flag test, so any accessors value other
        /// than Get alone fails to match.
        /// </summary>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            return args.PropertyAccessors == Accessors.Get;
        }

        protected override string DoGetSummaryTagText(
            PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, SummaryTemplate);
        }

        /// <summary>
        /// Reads the field directly rather than through ValueTemplate; both give the same string
        /// because the property only wraps the field.
        /// </summary>
        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, m_strValueTemplate);
        }

        #endregion

        #region Properties

        [Setting(DisplayText = "<summary>")]
        [Description("The template to be used for the summary.")]
        [DefaultValue(_SummaryTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string SummaryTemplate
        {
            get { return m_strSummaryTemplate; }
            set { m_strSummaryTemplate = value; }
        }

        [Setting(DisplayText = "<value>")]
        [Description("The template to be used for the value tag.")]
        [DefaultValue(_ValueTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string ValueTemplate
        {
            get { return m_strValueTemplate; }
            set { m_strValueTemplate = value; }
        }

        #endregion
    }

    /// <summary>
    /// Documents boolean properties whose name consists of exactly one word, phrasing the text
    /// around that word and the declaring type.
    /// </summary>
    [Rule(DisplayText = "Boolean properties with a name consisting of a " +
        "single word")]
    [SingleInstance("{DDF08BB8-7B09-4EC9-87EF-97AC0C0CD0D2}")]
    [Description("Matches a boolean property with a name consisting of a " +
        "single word.")]
    public class SingleWordBooleanTypeScriptPropertyRule : 
        TypeScriptPropertyRule
    {
        #region Fields

        private string m_strSummaryTemplate =
            _SummaryTemplate;
        private string m_strValueTemplate =
            _ValueTemplate;
        /// <summary>
        /// Uses only the first name word, which for a one-word name is the whole name, and refers
        /// to the declaring type by its short name.
        /// </summary>
        private const string _SummaryTemplate =
            "$(PropertyAccessText) a value indicating whether this " +
            "$(DeclaringTypeName.ShortNameAsSee) is " +
            "$(PropertyName.Words.First).";
        private const string _ValueTemplate =
            "$(True) if $(PropertyName.Words.First); " +
            "otherwise, $(False).";

        #endregion

        #region Protected Methods

        /// <summary>
        /// Requires a boolean type name (the same three spellings as the boolean rule) and exactly
        /// one name word. The parentheses group the type checks before the &amp;&amp; applies. A
        /// two-word name fails the count test even when the type matches.
        /// </summary>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            return (TypeName.IsEqual(args.PropertyTypeName, "System.Boolean")
                   || TypeName.IsEqual(args.PropertyTypeName, "Boolean")
                   || TypeName.IsEqual(args.PropertyTypeName, "bool"))
                   && (args.PropertyName.Words.Count ==
                       1);
        }

        protected override string DoGetSummaryTagText(
            PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, SummaryTemplate);
        }

        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, ValueTemplate);
        }

        #endregion

        #region Properties

        [Setting(DisplayText = "<summary>")]
        [Description("The template to be used for the summary.")]
        [DefaultValue(_SummaryTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string SummaryTemplate
        {
            get { return m_strSummaryTemplate; }
            set { m_strSummaryTemplate = value; }
        }

        [Setting(DisplayText = "<value>")]
        [Description("The template to be used for the value tag.")]
        [DefaultValue(_ValueTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string ValueTemplate
        {
            get { return m_strValueTemplate; }
            set { m_strValueTemplate = value; }
        }

        #endregion
    }

    /// <summary>
    /// Documents boolean properties whose first name word is in an editable list of trigger words.
    /// </summary>
    [Rule(DisplayText = "State check (e.g. Is..., Has...)")]
    [SingleInstance("{CB0D210B-4932-4CB2-BC72-E7D7C7A5438B}")]
    [Description("Matches a boolean property")]
    public class StateCheckBooleanTypeScriptPropertyRule : TypeScriptPropertyRule
    {
        #region Fields

        /// <summary>
        /// Words that may start the property name for this rule to match; the constructor fills it
        /// with three defaults, and the TriggerWords setter keeps this same instance across edits.
        /// </summary>
        private ArrayList m_lstTriggerWords = new ArrayList();
        private string m_strSummaryTemplate =
            _SummaryTemplate;
        private string m_strValueTemplate =
            _ValueTemplate;
        private const string _SummaryTemplate =
            "$(PropertyAccessText) a value indicating whether this " +
            "instance $(PropertyName.Words.All).";
        private const string _ValueTemplate =
            "$(True) if this instance $(PropertyName.Words.All); " +
            "otherwise, $(False).";

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Seeds the defaults can, is and has through the property; a stored setting can later
        /// replace them via the setter, which copies into this same list.
        /// </summary>
        public StateCheckBooleanTypeScriptPropertyRule()
        {
            TriggerWords.Add("can");
            TriggerWords.Add("is");
            TriggerWords.Add("has");
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Matches only when the type name is a boolean spelling and the first name word is in the
        /// trigger list. ArrayList.Contains compares items with Equals, so the word must equal a
        /// stored entry. With the defaults, a boolean whose first word is has matches, while one
        /// starting with was does not.
        /// </summary>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            if ((TypeName.IsEqual(args.PropertyTypeName, "System.Boolean")
                || TypeName.IsEqual(args.PropertyTypeName, "Boolean")
                || TypeName.IsEqual(args.PropertyTypeName, "bool"))
                && TriggerWords.Contains(args.PropertyName.Words.First))
            {
                return true;
            }

            return false;
        }

        protected override string DoGetSummaryTagText(
            PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, SummaryTemplate);
        }

        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, ValueTemplate);
        }

        #endregion

        #region Properties

        [Setting(DisplayText = "<summary>")]
        [Description("The template to be used for the summary.")]
        [DefaultValue(_SummaryTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string SummaryTemplate
        {
            get { return m_strSummaryTemplate; }
            set { m_strSummaryTemplate = value; }
        }

        [Setting(DisplayText = "<value>")]
        [Description("The template to be used for the value tag.")]
        [DefaultValue(_ValueTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string ValueTemplate
        {
            get { return m_strValueTemplate; }
            set { m_strValueTemplate = value; }
        }

        /// <summary>
        /// The getter hands out the live list, so adding to the returned object changes what
        /// DoMatch accepts straight away.
        /// </summary>
        [Setting(DisplayText = "with {0} as the first word (" +
            "indicating a check for a state)",
          IsTrigger = true)]
        [Description("The words that are one part of the trigger for this " +
            "rule (the other being the boolean return value).")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.StringListEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.NonEmptyListSettingValidator")]
        public ArrayList TriggerWords
        {
            get { return m_lstTriggerWords; }
            set
            {
                // Clearing first and then copying keeps the same list instance. The list itself
                // is left as it is. A null value throws after the list has been cleared.
                if (object.ReferenceEquals(value, m_lstTriggerWords))
                {
                    // Assigning the list to itself must stop here: clearing first would empty the
                    // very collection the loop below iterates, leaving no trigger words at all.
                    return;
                }
                m_lstTriggerWords.Clear();
                foreach (object objItem in value)
                {
                    m_lstTriggerWords.Add(objItem);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Fallback rule that renders summary and value text from two editable templates.
    /// </summary>
    [Rule(DisplayText = "Default documentation")]
    [SingleInstance("{B10C76A9-A039-45AE-997F-2909D598621A}")]
    [Description("Matches any property.")]
    public class TypeScriptPropertyDefaultRule : TypeScriptPropertyRule
    {
        #region Fields

        private string m_strSummaryTemplate =
            _SummaryTemplate;
        private string m_strValueTemplate =
            _ValueTemplate;
        private const string _SummaryTemplate =
            "$(PropertyAccessText) $(PropertyName.Words.TheAndAll).";
        private const string _ValueTemplate =
            "$(PropertyName.Words.TheAndAllAsSentence).";

        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns true unconditionally, so this rule accepts every property regardless of type,
        /// name or accessors.
        /// </summary>
        protected override bool DoMatch(PropertyRuleArgs args)
        {
            return true;
        }

        protected override string DoGetSummaryTagText(
            PropertyRuleArgs args)
        {
            // Reads the fields directly. Its default templates are identical to the read-only
            // rule's, so the two produce the same text until one of them is edited.
            return Rule.GetText(this, args, m_strSummaryTemplate);
        }

        protected override string DoGetValueTagText(PropertyRuleArgs args)
        {
            return Rule.GetText(this, args, m_strValueTemplate);
        }

        #endregion

        #region Properties

        [Setting(DisplayText = "<summary>")]
        [Description("The template to be used for the summary tag.")]
        [DefaultValue(_SummaryTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string SummaryTemplate
        {
            get { return m_strSummaryTemplate; }
            set { m_strSummaryTemplate = value; }
        }

        [Setting(DisplayText = "<value>")]
        [Description("The template to be used for the value tag.")]
        [DefaultValue(_ValueTemplate)]
        [Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor",
            typeof (UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
        public string ValueTemplate
        {
            get { return m_strValueTemplate; }
            set { m_strValueTemplate = value; }
        }

        #endregion
    }
}
