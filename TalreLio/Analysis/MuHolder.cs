namespace Analysis
{
	/// <summary>
	/// The feature check behind ConfigurationCache.IsFeatureEnabled; it rests on the hidden licence data, so it stays off.
	/// </summary>
	internal static class MuHolder
	{
		public static bool Default()
		{
			return false;
		}
	}
}
