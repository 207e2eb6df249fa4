using TalreLio.LorvoLor;
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace TalreLio.GhostDoc.Rules
{
	/// <summary>
	/// Handles methods created by the form editor as handlers for event of 
	/// controls and business objects.
	/// </summary>
	/// <remarks>
	/// Methods with the following pattern are handled:
	/// <code>
	/// void MethodName(object par1, YourEventArgs par2)
	/// {
	/// }
	/// </code>
	/// </remarks>
	[Rule(DisplayText="Control event handler")]
	[Description("Matches event handler methods created by the form designer")]
	[SingleInstance("{FA8A69E4-2A7B-4BF2-A4BD-6BDA6A55604F}")]
	public class ControlEventHandlerMethodRule : MethodRule
	{
		/// <summary>
		/// Default value of the <see cref="SenderParameterTemplate"/> property.
		/// </summary>
		private const string _SenderParameterTemplate = "The source of the event.";
		
		/// <summary>
		/// Tests whether the rule applies to the specified method.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// True if the rule applies to the specified method, false otherwise.
		/// </returns>
		protected override bool DoMatch(MethodRuleArgs args)
		{
			// Matches two parameters where the first is of type object, case ignored, the second's
			// type name ends in "EventArgs" and the method name holds an underscore.
			return (args.Parameters.Count == 2
						&& string.Compare(args.Parameters[0].TypeName.ShortNameWithoutTypeParams, "object", true) == 0
						&& args.Parameters[1].TypeName.ShortNameWithoutTypeParams.EndsWith("EventArgs")
						&& args.MethodName.ActualNameWithoutTypeParams.LastIndexOf('_') != -1);
		}

		/// <summary>
		/// Gets the text for the summary tag.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <returns>
		/// The text for the summary tag.
		/// </returns>
		protected override string DoGetSummaryTagText(MethodRuleArgs args)
		{
			string strFullName = args.MethodName.ActualNameWithoutTypeParams;			
			// The last underscore splits the name, so "okButton_Click" gives control "okButton"
			// and event "Click".
			int iPos = strFullName.LastIndexOf('_');
			
			if (iPos == -1)
			{
				// Match already requires an underscore, so this text appears only if this method
				// is called for a name that did not match.
				return "[ERROR: No underscore found in name]";
			}
			// Any earlier underscores stay in the control part, so "my_button_Click" gives control
			// "my_button".
			return string.Format(
				"Handles the {0} event of the {1} control.",
				new object[]{strFullName.Substring(iPos + 1), strFullName.Substring(0, iPos)});
		}

		/// <summary>
		/// Gets the text for the &lt;param/&gt; tag with the specified index.
		/// </summary>
		/// <param name="args">
		/// A <see cref="MethodRuleArgs"/> instance containing the event data.
		/// </param>
		/// <param name="index">
		/// The index of the parameter whose description is to be returned.
		/// </param>
		/// <returns>
		/// The text for the param tag with the specified index.
		/// </returns>
		protected override string OnGetParamTagText(MethodRuleArgs args, int index)
		{
			// Only the first parameter, the sender, uses this rule's template; the event-args
			// parameter falls back to the base text.
			if (index == 0)
			{
				return Rule.GetText(this, args, m_strSenderParameterTemplate);
			}
			return base.OnGetParamTagText(args, index);
		}
		
		#region Settings

		/// <summary>
		/// Gets or sets the template for the description of the "sender" parameter.
		/// </summary>
		/// <value>
		/// A <see cref="string"/> value representing the template for the
		/// description of the "sender" parameter.
		/// </value>
		[Setting(DisplayText="sender parameter")]
		[Description("The text for the description of the \"sender\" parameter.")]
		[DefaultValue(ControlEventHandlerMethodRule._SenderParameterTemplate)]
		[Editor("TalreLio.GhostDoc.Gui.Editors.TemplateStringEditor", typeof(UITypeEditor))]
		[Validator("TalreLio.GhostDoc.TemplateStringSettingValidator")]
		public string SenderParameterTemplate
		{
			get
			{
				return m_strSenderParameterTemplate;
			}
			set
			{
				m_strSenderParameterTemplate = value;
			}
		}

		#endregion Settings
		
		#region Vars

		/// <summary>
		/// The template for the description of the "sender" parameter.
		/// </summary>
		private string m_strSenderParameterTemplate = ControlEventHandlerMethodRule._SenderParameterTemplate;

		#endregion Vars
	}
}
