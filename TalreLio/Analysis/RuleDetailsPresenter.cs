using Infragistics.Win.UltraWinGrid;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;

namespace Analysis
{
	/// <summary>
	/// Shows the details of a clicked grid row in the rule help window (the session's
	/// RuleHelpControl); group rows carry no rule and change nothing there.
	/// </summary>
	internal sealed class RuleDetailsPresenter
	{
		private static RuleHelpControl GetHelpControl()
		{
			SessionService sessionService = (SessionService)ServiceManager.Services.GetService(typeof(SessionService));
			return sessionService != null ? sessionService.GetSession() : null;
		}

		public void ShowToolWindow()
		{
			RuleHelpControl control = GetHelpControl();
			if (control != null)
			{
				control.Show();
			}
		}

		public void ShowRowDetails(UltraGridRow row)
		{
			RuleHelpControl control = GetHelpControl();
			IRule rule = row.ListObject as IRule;
			if (control != null && rule != null)
			{
				control.SetRule(rule);
			}
		}
	}
}
