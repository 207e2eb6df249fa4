namespace Analysis
{
	/// <summary>
	/// ConfigurationCache.GetRetryCount: no licence data, no retries.
	/// </summary>
	internal static class KestrelHolder
	{
		public static int FallbackInstance()
		{
			return 0;
		}
	}
}
