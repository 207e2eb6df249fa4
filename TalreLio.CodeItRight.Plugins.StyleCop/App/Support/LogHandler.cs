namespace App.Support
{
	using TalreLio.Core.ExceptionHandling;

	/// <summary>
	/// Writes plug-in trace lines to the program log.
	/// </summary>
	internal static class LogHandler
	{
		public static void Print(string message)
		{
			UnhandledExceptionManager.LogHandler(message);
		}
	}
}
