/*
 * Reuses the shared options dialog as a solution-level settings window: it hides import and
 * export, empties both inherited control lists, then fills the solution list with five panels.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
	internal class SolutionOptionsPage : OptionsDialog
	{
		public SolutionOptionsPage(RuleConfigurationFile ruleConfigurationFile, RuleConfiguration ruleConfiguration, OptionType optionType) : base(ruleConfigurationFile, ruleConfiguration, optionType)
		{
			this.exportButton.Visible = false;
			this.importButton.Visible = false;
			// Both lists are cleared first so that only the panels added below are shown, with
			// none left over from the base setup.
			this.pageControls.Clear();
			this.solutionPageControls.Clear();
			this.solutionPageControls.AddRange(new Control[]
			{
				new GeneralOptionsControl()
			});
			this.solutionPageControls.AddRange(new Control[]
			{
				new SolutionIgnoreListPanel()
			});
			this.solutionPageControls.AddRange(new Control[]
			{
				new SpellingExcludesPanel()
			});
			this.solutionPageControls.AddRange(new Control[]
			{
				new SolutionDictionaryPanel()
			});
			this.solutionPageControls.AddRange(new Control[]
			{
				new SolutionGeneralPanel()
			});
			this.Text = "Solution Options";
		}
	}
}
