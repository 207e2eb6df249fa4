using System;
using TalreLio.CodeItRight.AddInCommands;
using TalreLio.Core.Services;
using IHandledExceptionService = TalreLio.CodeObjectModel.Reflection.IHandledExceptionService;

namespace Analysis
{
	/// <summary>
	/// The licence check of the command-line analysis, as MetricsFromCommandLineCommand makes it:
	/// true only when OptionStore.CheckReady does not throw; a missing file means false without
	/// logging, and any other exception is logged and also gives false.
	/// </summary>
	internal sealed class LicenseCheckDispatcher
	{
		public static readonly LicenseCheckDispatcher Default = new LicenseCheckDispatcher();

		public bool Invoke(AnalyzeFromCommandLineCommand command)
		{
			try
			{
				OptionStore.CheckReady();
				return true;
			}
			catch (System.IO.FileNotFoundException)
			{
				return false;
			}
			catch (Exception ex)
			{
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.HandledExceptionHandler(ex);
			}
			return false;
		}
	}
}
