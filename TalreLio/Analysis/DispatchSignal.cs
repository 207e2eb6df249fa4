using TalreLio.CodeItRight.AddInCommands;
using TalreLio.Core.ExceptionHandling;

namespace Analysis
{
	/// <summary>
	/// The silent rule update of the command line: behind the licence check, the update command's
	/// scheduled path, which starts the update checker with its silent switch.
	/// </summary>
	internal sealed class DispatchSignal
	{
		public static readonly DispatchSignal Empty = new DispatchSignal();

		public void Invoke(AnalyzeFromCommandLineCommand command, bool isQuiet)
		{
			if (!LicenseCheckDispatcher.Default.Invoke(command))
			{
				UnhandledExceptionManager.LogHandler("TalreLio.CodeItRight.Cmd, RunSilentUpdate: evaluation expired.");
				return;
			}
			new UpdateRulesCommand().Execute(true);
		}
	}
}
