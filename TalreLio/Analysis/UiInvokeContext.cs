using TalreLio.Core.Services;

namespace Analysis
{
	/// <summary>
	/// What AnalyzeService hands to the UI thread when the profile changes: the grid reloads the
	/// solution's rules there.
	/// </summary>
	internal sealed class UiInvokeContext
	{
		public UserInterfaceInvokerService InvokerService;

		public void RunOnUserInterface()
		{
			this.InvokerService.InvokeOnUserInterface(new UserInvocationHandler(UiInvokeContext.ReloadSolutionRules));
		}

		private static void ReloadSolutionRules()
		{
			ViolationViewGridService viewGridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if (viewGridService != null)
			{
				viewGridService.ReloadSolutionRules();
			}
		}
	}
}
