using TalreLio.LorvoLor;
using System.ComponentModel;
using System.Drawing.Design;

using TalreLio.CodeObjectModel.TypeScript;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Matches a TypeScript method with a name consisting of a single word.
	/// </summary>
	[Rule(DisplayText = "Name consists of a single word")]
	[Description("Matches a TypeScript method with a name " +
		"consisting of a single word")]
	[SingleInstance("{C3DA2BCE-AB40-4ABC-9854-56310012D3AA}")]
	public class SingleWordTypeScriptMethodRule : TypeScriptMethodRule
    {
        #region Fields

        private const string _SummaryTemplateNoParameter =	
			"$(MethodName.Words.FirstAsVerbStartingSentence) this instance.";

		/// <summary>
		/// Only the first parameter is named even when there are several.
		/// </summary>
		private const string _SummaryTemplateWithParameters =
			"$(MethodName.Words.FirstAsVerbStartingSentence) the specified " + 
			"$(Parameters.First.Name.Words.All).";
		
        private const string _ReturnsTemplate = "";

		private string m_strSummaryTemplateNoParameter =
			_SummaryTemplateNoParameter;
			
		private string m_strSummaryTemplateWithParameters =
			_SummaryTemplateWithParameters;

        /// <summary>
        /// The empty default means the returns text expands to nothing unless the setting is
        /// changed.
        /// </summary>
        private string m_strReturnsTemplate = "";

        #endregion

        #region Constructors

        /// <summary>
		/// Default constructor with no parameters for serialization.
		/// </summary>
		public SingleWordTypeScriptMethodRule()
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
            // The method name should consist of an a single word

            if (args.MethodName.Words.Count > 1)
			{
				// Names of two or more words are rejected; every other name, including one with no
				// words, is accepted.
				return false;
			}
            return true;
        }

        /// <summary>
        /// Gets the text for the summary tag.
        /// </summary>
        /// <param name="args">The arguments to process.</param>
        /// <returns>The text for the summary tag.</returns>
        protected override string DoGetSummaryTagText(MethodRuleArgs args)
        {
			// If the method has no parameters...
			if (args.Parameters.Count == 0)
			{
                // With no parameters the summary refers to this instance; otherwise it refers to
                // the first parameter's name. For a method Save(document) the with-parameters
                // template reads "<verb> the specified document."
                return GetText(this, args, m_strSummaryTemplateNoParameter);
			}
			else
			{
                return GetText(this, args, m_strSummaryTemplateWithParameters);
			}
        }

        /// <summary>
        /// Gets the text for the return tag.
        /// </summary>
        /// <param name="args">The arguments to process.</param>
        /// <returns>The text for the return tag.</returns>
        protected override string OnGetReturnsTagText(MethodRuleArgs args)
        {
            // Reads through the property, which returns the same field.
            return GetText(this, args, ReturnsTemplate);
        }

        #endregion

        #region Properties

		/// <summary>
		/// Gets or sets the template to be used if the TypeScript method 
		/// does not have parameters.
		/// </summary>
		[Setting(DisplayText = "<summary> (no parameters)")]
		[Description("The template to be used if the TypeScript method " + 
			"does not have parameters.")]
		[DefaultValue(_SummaryTemplateNoParameter)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateNoParameter
		{
			// The setting has no category, unlike the summary settings of other rules, so it
			// appears at top level in the editor.
			get { return m_strSummaryTemplateNoParameter; }
			set	{ m_strSummaryTemplateNoParameter = value; }
		}
		
		/// <summary>
		/// Gets or sets the template to be used if the TypeScript method 
		/// has at least one parameter.
		/// </summary>
		[Setting(DisplayText = "<summary> (with parameters)")]
		[Description("The template to be used if the TypeScript method " +
			"has at least one parameter.")]
		[DefaultValue(_SummaryTemplateWithParameters)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateWithParameters
		{
			get { return m_strSummaryTemplateWithParameters; }
			set	{ m_strSummaryTemplateWithParameters = value; }
		} 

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
