namespace Analysis
{
	/// <summary>
	/// ConfigurationCache.HasCurrentValue: there is no licence data, so no current value.
	/// </summary>
	internal static class CurrentHolder104
	{
		public static bool Current()
		{
			return false;
		}
	}
}
