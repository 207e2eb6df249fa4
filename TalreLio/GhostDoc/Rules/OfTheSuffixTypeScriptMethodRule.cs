using TalreLio.LorvoLor;
using System.ComponentModel;
using System.Drawing.Design;

using TalreLio.CodeObjectModel.TypeScript;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Matches a TypeScript method with a name ending on a "of the" trigger word.
	/// </summary>
	[Rule(DisplayText = "Last word triggers \"of the\" reordering")]
	[Description("Matches a TypeScript method with a name " + 
		"ending on a \"of the\" trigger word")]
	[SingleInstance("{F711A1EE-3821-4EC6-9792-49F5781DB87A}")]
	public class OfTheSuffixTypeScriptMethodRule : TypeScriptMethodRule
	{
        #region Fields

        private const string _ReturnsTemplate = "";

        private string m_strReturnsTemplate = "";

        #endregion
		
		#region Constructors
		
		/// <summary>
		/// Default constructor with no parameters for serialization.
		/// </summary>
		public OfTheSuffixTypeScriptMethodRule()
		{
		}
		
		#endregion
		
        #region Methods

        /// <summary>
        /// Checks whether the rule matches the specified arguments.
        /// </summary>
        /// <param name="args">The arguments to check.</param>
        /// <returns>True if the rule matches the specified arguments; 
        /// false otherwise.</returns>
        protected override bool DoMatch(MethodRuleArgs args)
        {
            // The rule matches only when "of the" reordering is possible for the method name's
            // words under the current configuration.
            return OfTheReordering.IsPossible(args.Configuration,
                args.MethodName.Words, 1);
        }

        /// <summary>
        /// Gets the text for the summary tag.
        /// </summary>
        /// <param name="args">The arguments to process.</param>
        /// <returns>The text for the summary tag.</returns>
        protected override string DoGetSummaryTagText(MethodRuleArgs args)
        {
		    // The summary comes straight from the reordering and ignores templates; only the
		    // returns tag is configurable in this rule.
		    return OfTheReordering.GetSentence(args.Configuration,
				args.MethodName.Words);
        }

        /// <summary>
        /// Gets the text for the return tag.
        /// </summary>
        /// <param name="args">The arguments to process.</param>
        /// <returns>The text for the return tag.</returns>
        protected override string OnGetReturnsTagText(MethodRuleArgs args)
        {
            // With the empty default template the returns text is empty.
            return GetText(this, args, ReturnsTemplate);
        }

        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the template for the <c>returns</c> tag.
		/// </summary>
		[Setting(DisplayText = "<returns>")]
		[Description("the <returns> tag.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ReturnsTemplate
		{
			// Stored as given; an empty string is the default.
			get { return m_strReturnsTemplate; }
			set	{ m_strReturnsTemplate = value; }
		}

        #endregion
	}
}
