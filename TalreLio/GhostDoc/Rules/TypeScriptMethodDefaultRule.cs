using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;

using TalreLio.CodeObjectModel.TypeScript;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Matches any TypeScript method.
	/// </summary>
	[Rule(DisplayText = "Default documentation")]
	[Description("Matches any TypeScript method")]
	[SingleInstance("{D98A2F26-FD84-4BE9-827C-BCAC8A86E4D8}")]
	public class TypeScriptMethodDefaultRule : TypeScriptMethodRule
	{
        #region Fields

        private const string _ReturnsTemplate = "";

        private string m_strReturnsTemplate = "";

        #endregion
		
		#region Constructors
		
		/// <summary>
		/// Default constructor with no parameters for serialization.
		/// </summary>
		public TypeScriptMethodDefaultRule()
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
            // The rule matches every method, so it serves as the catch-all.
            return true;
        }
            
        /// <summary>
        /// Gets the text for the summary tag.
        /// </summary>
        /// <param name="args">The arguments to process.</param>
        /// <returns>The text for the summary tag.</returns>
        protected override string DoGetSummaryTagText(MethodRuleArgs args)
        {
            // The sentence starts with the first word turned into a verb. A single-word name
            // yields just that verb and a period.
            string strResult = args.MethodName.Words.FirstAsVerbStartingSentence;
			if (args.MethodName.Words.Count > 1)
			{
				// " the" is inserted unless the second word is listed in the configuration's
				// NoTheWords. For the words Get, Value the result reads "<verb> the Value-words."
				// with the words from index 1 onward appended.
				if (!args.Configuration.NoTheWords.Contains(args.MethodName.Words[1]))
					strResult += " the";
			
				// Every word from index 1 onward is appended, so a name of many words yields a
				// long summary.
				strResult += " " + 
					args.MethodName.Words.From(1);
			}
			// The period is always appended, even after a single verb.
			strResult += ".";
			return strResult;
        }

        /// <summary>
        /// Gets the text for the return tag.
        /// </summary>
        /// <param name="args">The arguments to process.</param>
        /// <returns>The text for the return tag.</returns>
        protected override string OnGetReturnsTagText(MethodRuleArgs args)
        {
            // Reads the field directly; the ReturnsTemplate property returns the same value.
            return GetText(this, args, m_strReturnsTemplate);
        }

        #endregion

		#region Properties

		/// <summary>
		/// Gets or sets the template for the <c>returns</c> tag.
		/// </summary>
		[Setting(DisplayText = "<returns>")]
		[Description("The template for the <returns> tag.")]
		[DefaultValue("")]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string ReturnsTemplate
		{
			get { return m_strReturnsTemplate; }
			set	{ m_strReturnsTemplate = value; }
		}

		#endregion
	}
}
