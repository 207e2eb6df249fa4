namespace Analysis
{
	/// <summary>
	/// The texts the commands show when a step fails.
	/// </summary>
	internal sealed class Resources
	{
		private static readonly Resources instance = new Resources();

		private Resources()
		{
		}

		public static Resources GetResources()
		{
			return instance;
		}

		/// <summary>
		/// Shown when no program is registered for mailto, so the error report cannot be started.
		/// </summary>
		public string GetExceptionMessage()
		{
			return "No e-mail program could be started. Please send the log file to support by hand.";
		}
	}
}
