using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.TypeScript;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Matches a TypeScript function with a name starting with "On...".
	/// </summary>
	[Rule(DisplayText = "Name starts with \"On...\"")]
	[Description("Matches a TypeScript function with a name " +
		"starting with \"On...\".")]
	[SingleInstance("{50A38120-DC47-4609-B430-0CC59476C6B9}")]
	public class OnTypeScriptMethodRule : TypeScriptMethodRule
	{
        #region Fields

        /// <summary>
        /// The words after "On" fill the sentence, so OnClick reads as called when click.
        /// </summary>
        private const string _SummaryTemplateSimpleHook = "Called when " + 
            "$(End)[$(MethodName.Words.ExceptFirst)].";

        /// <summary>
        /// The cref uses the E: prefix with the verbatim name words after "On", so OnClick refers
        /// to the event Click.
        /// </summary>
        private const string _SummaryTemplateRaisingEvent =	"Raises the " +
			"<see cref=\"E:$(MethodName.Words.Verbatim.ExceptFirst)\" /> event.";

		/// <summary>
		/// The fields start as the defaults and the setters replace them; DoGetSummaryTagText reads
		/// these fields, not the constants.
		/// </summary>
		private string m_strSummaryTemplateSimpleHook =	_SummaryTemplateSimpleHook;
		private string m_strSummaryTemplateRaisingEvent = _SummaryTemplateRaisingEvent;

		#endregion

		#region Constructors
		
		/// <summary>
		/// Default constructor with no parameters for serialization.
		/// </summary>
		public OnTypeScriptMethodRule()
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
			// The method name should consist of at least two words
			// and should start with "On".
			if (args.MethodName.Words.Count > 1 &&
				args.MethodName.ActualName.StartsWith("On"))
			{
                return true;
			}
			// The method name does not start with "On"
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the text for the summary tag.
		/// </summary>
		/// <param name="args">The arguments to process.</param>
		/// <returns>The text for the summary tag.</returns>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
		    // The method counts as raising an event when its first parameter's type, without type
		    // parameters, ends with "EventArgs". For OnClick(e: MouseEventArgs) the event template
		    // is used; for OnClick() or OnClick(x: number) the simple hook template is used.
		    if (args.Parameters.Count > 0 &&
		        args.Parameters[0].TypeName.ShortNameWithoutTypeParams.EndsWith("EventArgs"))
			{
				return GetText(this, args, m_strSummaryTemplateRaisingEvent);
			}
			else
			{
				return GetText(this, args, m_strSummaryTemplateSimpleHook);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the template to be used if the TypeScript method is
		/// a simple hook, i.e. is not related to an event.
		/// </summary>
		[Setting(DisplayText = "Simple hook.")]
		[Description("The template to be used if the TypeScript method is " + 
			"a simple hook, i.e. is not related to an event.")]
		[Category("<summary> templates")]
		[DefaultValue(_SummaryTemplateSimpleHook)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateSimpleHook
		{
			get { return m_strSummaryTemplateSimpleHook; }
			set	{ m_strSummaryTemplateSimpleHook = value; }
		}
		
		/// <summary>
		/// Gets or sets the template to be used if the TypeScript method raises 
		/// an event.
		/// </summary>
		[Setting(DisplayText = "Raises an event.")]
		[Description("The template to be used if the TypeScript method raises " +
			"an event.")]
		[Category("<summary> templates")]
		[DefaultValue(_SummaryTemplateRaisingEvent)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
        [Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SummaryTemplateRaisingEvent
		{
			get { return m_strSummaryTemplateRaisingEvent; }
			set	{ m_strSummaryTemplateRaisingEvent = value; }
		} 
		
		#endregion
	}
}
