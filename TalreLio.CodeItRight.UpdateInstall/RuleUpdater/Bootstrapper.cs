namespace RuleUpdater
{
	using TalreLio.Core.ExceptionHandling;

	/// <summary>
	/// Start-up of the update installer: readies the shared core before Main logs or installs anything.
	/// </summary>
	internal static class Bootstrapper
	{
		/// <summary>
		/// Sets the exception manager's defaults (the log file among them) and logs exceptions that escape every thread.
		/// </summary>
		internal static void LoadApplicationData()
		{
			UnhandledExceptionManager.InitUnhandledExceptionManager();
		}
	}
}
