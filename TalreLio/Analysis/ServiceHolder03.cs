namespace Analysis
{
	/// <summary>
	/// The trial check behind ConfigurationCache.IsTrialExpired. The licence data is hidden and nothing here reads it, so the check stays closed: the trial counts as expired.
	/// </summary>
	internal static class ServiceHolder03
	{
		public static bool Shared()
		{
			return true;
		}
	}
}
