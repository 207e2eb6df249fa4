using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using TalreLio.GhostDoc.Rules;

namespace TalreLio.GhostDoc.Rules
{

    /// <summary>
    /// Matches a class with
    /// </summary>
    [
        Rule(DisplayText = "Custom match of class"),
        Description("Matches a class with"),
        MultipleInstances()
    ]
    public class CustomMatchTypeScriptClassRule :
        TypeScriptClassRule
    {

        // private fields

        private const string _MatchConditionAny = "<any>";
        /// <summary>
        /// A new condition is created because DefaultValue names the "&lt;any&gt;" text; this
        /// relies on the parameterless MatchCondition representing that same state.
        /// </summary>
        private MatchCondition m_objClassTypeCondition = new MatchCondition();
        /// <summary>
        /// An empty template is the default, so until it is configured this rule produces empty tag
        /// text.
        /// </summary>
        private const string _SummaryTemplate = "";
        private string m_strSummaryTemplate = "";
        private const string _AuthorTemplate = "";
        private string m_strAuthorTemplate = "";
        private const string _RemarksTemplate = "";
        private string m_strRemarksTemplate = "";

        /// <summary>
        /// Performs the actual matching.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// A value indicating whether the class matches.
        /// </returns>
        protected override bool DoMatch(
            ClassRuleArgs args)
        {

            // The class's type name is tested against the configured condition. Several instances
            // of this rule may exist, each with its own condition.
            return TypeName.IsMatch(
                args.TypeName, m_objClassTypeCondition);

        }

        /// <summary>
        /// Called to get the text for the summary tag of a class.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// The text for the type's summary tag.
        /// </returns>
        protected override string DoGetSummaryTagText(
            ClassRuleArgs args)
        {

            // All three tag texts come only from templates. Empty defaults mean a matched class
            // gets blank tags until they are configured.
            return Rule.GetText(this, args, SummaryTemplate);

        }

        /// <summary>
        /// Called to get the text for the author tag of a class.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// The text for the type's author tag.
        /// </returns>
        protected override string DoGetAuthorTagText(
            ClassRuleArgs args)
        {

            // The author tag has a template of its own, which the default class rule does not
            // provide.
            return Rule.GetText(this, args, AuthorTemplate);

        }

        /// <summary>
        /// Called to get the text for the remarks tag of a class.
        /// </summary>
        /// <param name="args">
        /// The arguments.
        /// </param>
        /// <returns>
        /// The text for the type's remarks tag.
        /// </returns>
        protected override string DoGetRemarksTagText(
            ClassRuleArgs args)
        {

            // The remarks text is produced in the same way as the summary and author texts.
            return Rule.GetText(this, args, RemarksTemplate);

        }

        /// <summary>
        /// Gets or sets the template for the summary tag of a class.
        /// </summary>
        /// <value>
        /// The template for the summary tag.
        /// </value>
        [
            Setting(DisplayText = "<summary>"),
            Description("The template for the <summary> tag."),
            DefaultValue(""),
            Validator("TalreLio.GhostDoc.TemplateStringSettingValidator"),
            Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))
        ]
        public string SummaryTemplate
        {

            // The template is returned as stored.
            get
            {

                return m_strSummaryTemplate;

            }
            set
            {

                m_strSummaryTemplate = value;

            }

        }

        /// <summary>
        /// Gets or sets the template for the author tag of a class.
        /// </summary>
        /// <value>
        /// The template for the author tag.
        /// </value>
        [
            Setting(DisplayText = "<author>"),
            Description("The template for the <author> tag."),
            DefaultValue(""),
            Validator("TalreLio.GhostDoc.TemplateStringSettingValidator"),
            Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))
        ]
        public string AuthorTemplate
        {

            // The author template is returned as stored; an empty value yields an empty author
            // tag.
            get
            {

                return m_strAuthorTemplate;

            }
            set
            {

                m_strAuthorTemplate = value;

            }

        }

        /// <summary>
        /// Gets or sets the template for the remarks tag of a class.
        /// </summary>
        /// <value>
        /// The template for the remarks tag.
        /// </value>
        [
            Setting(DisplayText = "<remarks>"),
            Description("The template for the <remarks> tag."),
            DefaultValue(""),
            Validator("TalreLio.GhostDoc.TemplateStringSettingValidator"),
            Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))
        ]
        public string RemarksTemplate
        {

            // The remarks template is returned as stored.
            get
            {

                return m_strRemarksTemplate;

            }
            set
            {

                m_strRemarksTemplate = value;

            }

        }

        /// <summary>
        /// Gets or sets the match condition for the class's type name.
        /// </summary>
        /// <value>
        /// The match condition for the class' type name.
        /// </value>
        [
            Setting(DisplayText = "type name {0}.", IsTrigger = true, Index = 0),
            Description("The condition for the class type name."),
            Editor("TalreLio.GhostDoc.Gui.Editors.TypeConditionEditor", typeof(UITypeEditor)),
            DefaultValue(_MatchConditionAny)
        ]
        public MatchCondition ClassTypeCondition
        {

            // The stored condition object is returned; the setter below copies its input, but this
            // getter does not.
            get
            {
                return m_objClassTypeCondition;
            }
            set
            {

                // The given condition is copied, so later changes to the caller's object do not
                // alter this rule's matching.
                m_objClassTypeCondition =
                    new MatchCondition(value);
            }

        }

    }
}
