using System.ComponentModel;
using System.Drawing;

using DevComponents.DotNetBar;

namespace TalreLio.GhostDoc.Gui
{
	/// <summary>Editor form for method name conditions.</summary>
	public sealed class MethodNameConditionEditorDialog : NameConditionEditorDialog
	{
		/// <summary>Creates a new instance of the <see cref="MethodNameConditionEditorDialog"/> class.</summary>
		public MethodNameConditionEditorDialog()
		{
			InitializeComponent();
		}

		/// <summary>Called when editing a condition, matches a value against a condition mask.</summary>
		/// <param name="matchCondition">Match condition to match against.</param>
		/// <param name="text">Text to match against the condition.</param>
		/// <returns><c>true</c> if the text matched the condition, <c>false</c> otherwise.</returns>
		protected override bool OnMatch(MatchCondition matchCondition, string text)
		{
			// A match by the base name rules is enough; parameter filters are checked only when
			// that fails.
			if(base.OnMatch(matchCondition, text))
			{
				return true;
			}

			// Falls back to the parameter filters the configuration derives from the text, matched
			// against the same condition.
			return config.GetParameterFilters(text).Match(matchCondition);
		}

		/// <summary>Cleans up any resources being used.</summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Implementation
		/// <summary>Required designer variable.</summary>
		private IContainer components = null;

		/// <summary>Application configuration.</summary>
		private RuleConfiguration config = new RuleConfiguration();

		/// <summary>Method required for Designer support - do not modify
		/// the contents of this method with the code editor.</summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			this.ClientSize = new System.Drawing.Size(576, 190);
			this.Name = "MethodNameConditionEditorDialog";
			this.Text = "Edit Method Name Condition";
			this.AntiAliasText = false;

			this.ResumeLayout(false);
		}
		#endregion
	}
}
