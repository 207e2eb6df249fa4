using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Solution-level options page. It passes the rule configuration and option type to the
	/// OptionsDialog base, then fills solutionPageControls with its own panels.
	/// </summary>
	internal class SolutionOptionsPage : OptionsDialog
	{
		public SolutionOptionsPage(RuleConfigurationFile ruleConfigurationFile, RuleConfiguration ruleConfiguration, OptionType optionType) : base(ruleConfigurationFile, ruleConfiguration, optionType)
		{
			SelfHolder001.Invoke(this.exportButton, false);
			SelfHolder001.Invoke(this.importButton, false);
			Marker084.Invoke(this.pageControls);
			Marker084.Invoke(this.solutionPageControls);
			// Panels are added one per call, in this order: general options, ignore list, spelling
			// excludes, dictionary, solution general.
			ControlContainer.Invoke(this.solutionPageControls, new Control[]
			{
				new GeneralOptionsControl()
			});
			ControlContainer.Invoke(this.solutionPageControls, new Control[]
			{
				new SolutionIgnoreListPanel()
			});
			ControlContainer.Invoke(this.solutionPageControls, new Control[]
			{
				new SpellingExcludesPanel()
			});
			ControlContainer.Invoke(this.solutionPageControls, new Control[]
			{
				new SolutionDictionaryPanel()
			});
			ControlContainer.Invoke(this.solutionPageControls, new Control[]
			{
				new SolutionGeneralPanel()
			});
			SingletonHolder1453.Invoke(this, "Solution Options");
		}
	}
}
